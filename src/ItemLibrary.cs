/*
 * Asset listing consumable items, each returned by its array index used as ID.
 */
using UnityEngine;

public class ItemLibrary : ScriptableObject
{

    [SerializeField]
    private ConsumeableItem[] m_ConsumeableItemData;

    public ConsumeableItem ConsumeableItem (int id) {
        return m_ConsumeableItemData[id];
    }
}

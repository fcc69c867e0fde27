/*
 * Keeps at most one entry highlighted: picking a new entry unhighlights the last one, and picking
 * the same one again unhighlights it only when allowDeselect is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class CharacterItemUIGroup : MonoBehaviour
{
    [SerializeField] bool allowDeselect;
    CharacterItemUI lastActive;

    

    public void SetSelected(CharacterItemUI target)
    {
        if(lastActive == target) {
            if (allowDeselect)
            {
                target.highlight.SetActive(false);
                lastActive = null;
            }
            return;
        }
        if (lastActive) {
            lastActive.highlight.SetActive(false);
        }
        target.highlight.SetActive(true);
        lastActive = target;
    }
}

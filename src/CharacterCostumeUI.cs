/*
 * Fills one costume entry with its name, its preview, and either its price or "Equip" when owned;
 * the equip button hides for the costume the selected character already uses, matched by array
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterCostumeUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI m_ConstumeName;
    [SerializeField] TextMeshProUGUI m_ConstumePrice;
    [SerializeField] Image m_CostumePreview;
    [SerializeField] GameObject m_EquipButton;
    int m_CostumeID; bool m_Owned = false;

    public void Init(CharacterCostume cc,int id,bool owned) {
        m_ConstumeName.text = cc.CostumeName;
        m_CostumePreview.sprite = cc.CostumePreview;
        m_ConstumePrice.text = owned ? "Equip" : cc.Price.ToString();
        m_EquipButton.SetActive(GameManager.Instance.SelectedCharacter.UsedCostume != id);
        m_Owned = owned;
    }
}

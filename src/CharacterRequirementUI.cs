/*
 * Fills one unlock-requirement row from the user's stored unit for the required id. A locked unit
 * (tier 0) shows a grayed portrait and dashes in place of its name and the required tier and
 * level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class CharacterRequirementUI : MonoBehaviour
{
    [SerializeField] private Image m_CharacterPreview;
    [SerializeField] private TextMeshProUGUI m_CharacterName;
    [SerializeField] private TextMeshProUGUI m_RequiredTier;
    [SerializeField] private TextMeshProUGUI m_RequiredLevel;
    [SerializeField] private Button m_UnlockingButton;
    public void Init(CharacterRequirement cr)
    {
        CharacterConstruct _constr = GameManager.Instance.user.UnitData.units[cr.CharacterID];
        CharacterData _data = GameManager.Instance.gameLibrary.GetCharacterData(_constr);
        // Tier 0 counts as locked, so any higher tier shows the details.
        bool _unlocked = _constr.Tier > 0;
        m_CharacterPreview.sprite = _data.CharacterPortrait;
        // A null material makes the Image fall back to its default material.
        m_CharacterPreview.material = _unlocked ? null : GameConfiguration.GrayMaterial;
        m_CharacterName.text = _unlocked ? _data.CharacterName : "-";
        m_RequiredTier.text = _unlocked ? cr.Tier.ToString() : "-";
        m_RequiredLevel.text = _unlocked ? cr.Level.ToString() : "-";
    }
}

/*
 * Shows a talent's name, icon and text, and lights each of the three tier icons whose number, as
 * text, TalentRequirement contains. When ranks is not empty, it must hold at least three images.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CharacterTalentUI : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI talentName, talentDetail;
    [SerializeField] Image talentIcon;
    [SerializeField] Image[] ranks;

    public void Init(CharacterTalent talent,bool unlocked) {
        talentName.text = talent.TalentName;
        talentIcon.sprite = talent.TalentIcon;
        talentDetail.text = talent.TalentDetail;
        if (ranks.Length > 0) {
            for (int i = 0; i < 3; i++) {
                bool active = talent.TalentRequirement.Contains((i + 1).ToString());
                ranks[i].sprite = GameConfiguration.RankIcon(i + 1, active);
                ranks[i].color = active ? Color.white : Color.gray;
            }
        }
    }
}

/*
 * Shows a locked unit's portrait and its unlock requirements three at a time, paging one
 * requirement per step. A row for a still-locked unit shows a grayed portrait and "?". Once that
 * unit is unlocked, the row shows its name, the required tier name and the required level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UnlockingPanel : MonoBehaviour
{
    [SerializeField] [Header("Locked Character Preview")] Image m_LockedPreview;
    [SerializeField] Requirement[] m_requirements;
    [SerializeField] GameObject nextButton,previousButton;
    [System.Serializable]
    struct Requirement
    {
        public GameObject panel;
        public Image Preview;
        public TextMeshProUGUI UnitName;
        public TextMeshProUGUI Stat;
    }
    int offSet;
    int length;
    CharacterData data;
    
    public void Init(CharacterData cd){
        // Starts at -1 so the NextPage call below moves to 0 and loads the first page.
        offSet = -1;
        m_LockedPreview.sprite = cd.DefaultCostume;
        data = cd;
        nextButton.SetActive(true);
        NextPage();
        // NextPage always shows the previous button, so it is hidden again here for the first
        // page.
        previousButton.SetActive(false);
    }

    public void NextPage(){
        previousButton.SetActive(true);
        offSet += 1;
        // The next button hides once the last three requirements are shown. Example: with 6
        // requirements it hides at offset 3.
        if (offSet >= data.CharacterRequirement.Length - 3) {
            nextButton.SetActive(false);
        }
        LoadRange();
    }

    public void PreviousPage(){
        offSet -= 1;
        nextButton.SetActive(offSet < data.CharacterRequirement.Length - 3);
        // Offset 0 is the first page, so there is nothing before it.
        if (offSet == 0) {
            previousButton.SetActive(false);
        }
        LoadRange();
    }

    void LoadRange() {
        for (int i = 0; i < 3; i++) {
            // Rows past the end are hidden; for example, with two requirements the third row is
            // off.
            if (offSet + i < data.CharacterRequirement.Length) {
                bool unlocked = GameManager.Instance.user.UnitData.units[data.CharacterRequirement[offSet + i].CharacterID].Tier > 0;
                CharacterData cd = GameManager.Instance.gameLibrary.GetCharacterData((data.CharacterRequirement[offSet + i].CharacterID), true);
                m_requirements[i].panel.SetActive(true);
                m_requirements[i].Preview.sprite = cd.DefaultCostume;
                m_requirements[i].Preview.material = unlocked ? null : GameConfiguration.GrayMaterial;
                m_requirements[i].UnitName.text =  unlocked ? cd.CharacterName : "?";
                m_requirements[i].Stat.text = unlocked ?
                    Tier(data.CharacterRequirement[offSet + i].Tier) +
                    " / LV" + data.CharacterRequirement[offSet + i].Level
                    : "- / -";
            }
            else m_requirements[i].panel.SetActive(false);
        }
    }

    /// <summary>
    /// 1 maps to Rookie, 2 to Elite, and any other value, 0 included, to Master.
    /// </summary>
    string Tier(int t) {
        if (t == 1) return "Rookie";
        else if (t == 2) return "Elite";
        else return "Master";
    }
}

/*
 * Popup for picking the tier a unit uses in the formation. Init selects the unit and enables tier
 * buttons up to its unlocked tier; when the unit is already placed, a tier is allowed only if
 * swapping it keeps the formation cost at 10 or less. SelectRank applies the tier to the list
 * entry, the formation slot and the stored formation, recalculates cost, saves and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormationRankSelector : MonoBehaviour {
    [SerializeField] Image[] ranks;
    CharacterItemUI edited;
    bool exist;
    int id;
    GameManager gm;


    public void Init(CharacterItemUI item) {
        gm = GameManager.Instance;
        gm.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        edited = item;
        edited.BaseClicked();
        gm.formationManager.SetSelectedCharacter(edited.construct);
        exist = gm.formationManager.ActiveFormation.MemberExist(item.construct, out id);
        bool interactable = false;
        for (int i = 0; i < 3; i++) {
            interactable = false;
            // ItemIndex is used as the index into UnitData.units for this unit.
            if (i < gm.user.UnitData.units[item.ItemIndex].Tier) {
                if (exist) {
                    // Example: cost 9 with the unit at tier 2 allows tier 3, since 9 − 2 + 3 = 10;
                    // cost 10 with the unit at tier 1 disables tier 2, giving 11.
                    if ((gm.formationManager.ActiveFormation.Cost - gm.formationManager.ActiveFormation.units[id].Tier + (i + 1)) <= 10) {
                        ranks[i].GetComponent<Button>().interactable = true;
                        interactable = true;
                    }
                }
                else {
                    ranks[i].GetComponent<Button>().interactable = true;
                    interactable = true;
                }
            }
            ranks[i].sprite = GameConfiguration.RankIcon(i + 1, interactable);
        }
    }

    public void SelectRank(int rank) {
        
        gm.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        // Makes all list entries clickable again before closing.
        gm.formationManager.ToggleAllCharacterItem(true);
        edited.construct.Tier = rank;
        edited.LoadItemUI(edited.construct);
        gm.formationManager.SetSelectedCharacter(edited.construct);
        if (exist) {
            gm.formationManager.m_FormationPanel.formationItem[id].construct.Tier = edited.construct.Tier;
            gm.formationManager.m_FormationPanel.formationItem[id].RankSymbol.sprite =
                GameConfiguration.RankIcon(edited.construct.Tier,true);
            gm.formationManager.ActiveFormation.units[id].Tier = edited.construct.Tier;
            gm.formationManager.CalculateCost();
        }
        gm.SaveUserData();
        Destroy(gameObject);
    }

    public void SelfDestroy() {
        gm.formationManager.ToggleAllCharacterItem(true);
        Destroy(gameObject);
    }
}

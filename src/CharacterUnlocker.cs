/*
 * Overlay on a locked unit's list entry: clicking it opens the unlocking panel, and its unlock
 * button shows only when every requirement reports met. Unlock sets the unit to tier 1 in both the
 * stored data and the entry, refreshes the base screen, saves, and removes the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterUnlocker : MonoBehaviour
{
    [SerializeField] GameObject unlockButton;
    CharacterItemUI edited;
    int id;
    GameManager gm;

    public void Init(CharacterItemUI item) {
        gm = GameManager.Instance;
        GetComponent<Image>().material = GameConfiguration.VermillionMaterial;
        edited = item;
        GetComponent<Button>().onClick.AddListener(() => { gm.baseManager.OpenUnlockingPanel(item.construct); });
        Refresh();
    }

    public void Refresh() {
        bool requirementsMet = true;
        foreach (CharacterRequirement cr in GameManager.Instance.gameLibrary.GetCharacterData(edited.construct).CharacterRequirement) {
            if (!cr.RequirementMet) requirementsMet = false;
        }
        unlockButton.SetActive(requirementsMet);
        // Once the unlock button shows, the overlay stops taking clicks, so presses go to that
        // button.
        GetComponent<Button>().interactable = !requirementsMet;
    }

    public void Unlock() {
        gm = GameManager.Instance;
        gm.sFXHandler.PlaySFXOnce(SoundEffectType._UI_BUTTON);
        gm.user.UnitData.units[edited.construct.CharacterID].Tier = 1;
        edited.construct.Tier = 1;
        edited.LoadItemUI(edited.construct);
        gm.baseManager.LoadCharacterData(edited.construct.CharacterID);
        gm.baseManager.LoadUpgradePanel();
        gm.SaveUserData();
        // The achievement is reported at 100 once exactly five units are unlocked, counting this
        // one.
        int unlockedCount = 0;
        foreach (CharacterConstruct cc in gm.user.UnitData.units)
            if (cc.Tier > 0) unlockedCount++;
        //achieve collect all character;
        if (unlockedCount == 5) Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100, (success) => { });
        Destroy(gameObject);
    }
}

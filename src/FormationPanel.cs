/*
 * Runs the six formation slots. LoadFormation refreshes them from the active formation. A tap
 * moves the unit from a slot picked before, picks the slot where the selected character already
 * sits, or places the selected character in the tapped slot. Holding a slot for one second empties
 * it. lastSelectedUnit holds the picked slot index, or -1 for none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormationPanel : MonoBehaviour {
    public List<CharacterItemUI> formationItem;
    FormationManager manager;
    bool m_Delete = false;
    int m_HoldedIndex = -1;

    public int lastSelectedUnit = -1;

    void Awake()
    {
        manager = GameManager.Instance.formationManager;
        lastSelectedUnit = -1;
    }

    public void LoadFormation() {
        CharacterConstruct[] active = manager.ActiveFormationUnits;
        // Each ally slot takes the stored unit's current data but keeps the tier chosen for the
        // formation, and it copies that tier onto the manager's matching list entry.
        for (int i = 0; i < 6; i++) {
            if (active[i].IsAlly) {
                int formationTier = active[i].Tier;
                active[i] = GameManager.Instance.user.UnitData.units[active[i].CharacterID];
                active[i].Tier = formationTier;
                CharacterItemUI temp = manager.m_CharacterItem[active[i].CharacterID];
                temp.construct.Tier = active[i].Tier;
                temp.LoadItemUI(temp.construct);
                formationItem[i].LoadItemUI(active[i]);
            } else {
                formationItem[i].Clear();
            }
        }
    }

    public void ResetToggle() {
        foreach(CharacterItemUI cg in formationItem) cg.Deselect();
    }

    public void SetFormationMember(int itemIndex) {
        // Tapping the picked slot again drops the pick and recalculates cost.
        if (lastSelectedUnit == itemIndex) {
            lastSelectedUnit = -1;
            manager.CalculateCost();
            return;
        }
        if (lastSelectedUnit >= 0) {
            manager.ActiveFormation.MoveMember(lastSelectedUnit,itemIndex);
            formationItem[lastSelectedUnit].LoadItemUI(manager.ActiveFormationUnits[lastSelectedUnit]);
            formationItem[itemIndex].LoadItemUI(manager.ActiveFormationUnits[itemIndex]);
            lastSelectedUnit = -1;
            formationItem[itemIndex].Deselect();
            GameManager.Instance.SaveUserData();
            return;
        }
        // When the selected character is already in the formation, its slot becomes the pick and
        // one recursive call takes the move branch. Example: a unit in slot 2 tapped into slot 4
        // moves from 2 to 4.
        if (GameManager.Instance.SelectedCharacter.IsAlly) {
            int memberIndex = 0;
            if (manager.ActiveFormation.MemberExist(GameManager.Instance.SelectedCharacter, out memberIndex)) {
                lastSelectedUnit = memberIndex;
                SetFormationMember(itemIndex);
                return;
            }
            formationItem[itemIndex].LoadItemUI(GameManager.Instance.SelectedCharacter);
            manager.ActiveFormation.SetMember(itemIndex, GameManager.Instance.SelectedCharacter);
            lastSelectedUnit = -1;
            formationItem[itemIndex].Deselect();
            GameManager.Instance.SaveUserData();
        }
    }

    /// <summary>
    /// A press on an active slot schedules Deleting after one second; releasing earlier cancels it
    /// and counts as a tap.
    /// </summary>
    public void Hold(int id) {
        if (formationItem[id].isActive) {
            m_Delete = false;
            m_HoldedIndex = id;
            Invoke("Deleting", 1f);
        }
    }

    void Deleting() {
        m_Delete = true;
        Release();
    }

    public void Release() {
        // -1 means no hold is pending, either because none began or because Deleting already
        // handled it.
        if (m_HoldedIndex < 0) return;
        CancelInvoke();
        if (m_Delete) {
            Handheld.Vibrate();
            // A fresh construct is not an ally, so the slot shows as empty.
            formationItem[m_HoldedIndex].LoadItemUI(new CharacterConstruct());
            formationItem[m_HoldedIndex].Deselect();
            lastSelectedUnit = -1;
            manager.ActiveFormation.SetMember(m_HoldedIndex, new CharacterConstruct());
            GameManager.Instance.SaveUserData();
        }
        else SetFormationMember(m_HoldedIndex);
        m_HoldedIndex = -1;
    }
}

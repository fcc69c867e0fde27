/*
 * Holds one formation's unit slots and answers membership queries. SetMember writes a slot and
 * asks the formation manager to recalculate the cost.
 */
using System;
using UnityEngine;

[Serializable]
public class FormationData {
    public CharacterConstruct[] units;

    /// <summary>
    /// Sums tiers, not unit costs, so two tier-2 units give 4.
    /// </summary>
    public int Cost {
        get {
            int _cost = 0;

            foreach (CharacterConstruct cc in units) 
                _cost += cc.Tier;

            return _cost;
        }
    }

    /// <summary>
    /// Matches only ally slots by character ID, so enemy entries with the same ID never count.
    /// </summary>
    public bool MemberExist (CharacterConstruct construct) {
        foreach (CharacterConstruct ucs in units)
            if (ucs.IsAlly && ucs.CharacterID == construct.CharacterID) return true;
        return false;
    }

    public bool MemberExist(CharacterConstruct construct, out int index)
    {
        // Scans exactly six slots, and sets index to -1 when nothing matches.
        for (int i = 0; i < 6; i++) 
            if (units[i].IsAlly && units[i].CharacterID == construct.CharacterID) {
                index = i;
                return true;
            }

        index = -1;
        return false;
    }

    public void SetMember(int index, CharacterConstruct construct) {
        units[index] = construct;
        GameManager.Instance.formationManager.CalculateCost();
    }

    public void MoveMember (int origin, int target) {
        CharacterConstruct temp = units[target];

        units[target] = units[origin];
        units[origin] = temp;
    }

    public void Clear () {
        for (int i = 0; i < 6; i++) units[i] = default;
    }
}

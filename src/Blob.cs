/*
 * Runs a melee mob that targets the nearest enemy and, on each attack event, plays sound 1 and
 * damages its first target directly with boosted power and a critical roll.
 */
using UnityEngine;
/// <summary>
/// Class of Blob, targeting : nearest
/// action : melee attack
/// </summary>

public class Blob : Character
{
    private void Start()
    {
        DelegateInit();
    }
    private void DelegateInit()
    {
        OnGetTarget += Targeting;
        OnAttack += Attacking;
    }
    private void OnDestroy()
    {
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
    }

    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        // Skips only a null list; the code below still assumes it holds at least one entry.
        if (Target == null)
            return;
        BattleFeedback.Instance.PlaySFXOnce(1);
        Target[0].TakeDamage(
            BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
            BaseStat.BaseTraits.CriticalKnockback);
    }
}

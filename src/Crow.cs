/*
 * Runs a melee mob that targets the nearest enemy and, after each hit, may root that enemy. Its
 * boon handler cancels every move-speed boon it receives.
 */
using UnityEngine;
/// <summary>
/// Class for Crow, targeting : nearest
/// on action have chance to root its target,
/// immune against move speed boons (slow)
/// </summary>
public class Crow : Character
{
    private void Start()
    {
        DelegateInit();
    }
    private void DelegateInit()
    {
        OnGetTarget += Targeting;
        OnAttack += Attacking;
        OnReceiveBoon += SlowImmune;
    }
    private void OnDestroy()
    {
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
        OnReceiveBoon -= SlowImmune;
    }
    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        if (Target == null)
            return;
        BattleFeedback.Instance.PlaySFXOnce(1);
        Target[0].TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);
        // The chance value grows with tier: tier 2 passes 40 to the roll.
        if (BattleUtility.Critical(20f * Construct.Tier))
        {
            Target[0].Root(Construct.Tier, false);
        }
    }
    /// <summary>
    /// Passes each boon through unchanged except MoveSpeed ones, speed-ups as well as slows, which
    /// become value 0 for duration 0.
    /// </summary>
    private void SlowImmune(StatType st, float val, float dur, out float value, out float duration)
    {
        value = val;
        duration = dur;
        if(st == StatType.MoveSpeed)
        {
            value = 0;
            duration = 0;
        }
    }

}

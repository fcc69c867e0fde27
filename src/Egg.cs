/*
 * Runs a melee mob that targets the nearest enemy and damages it directly on each attack event.
 * When it is killed, it drops an item from the battle manager's list at its position.
 */
using UnityEngine;
public class Egg : Character
{
    private void Start()
    {
        DelegateInit();
    }

    private void DelegateInit()
    {
        OnGetTarget += Targeting;
        OnAttack += Attacking;
        OnKilled += ItemDrop;
    }
    private void OnDestroy()
    {
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
        OnKilled -= ItemDrop;
    }
    private void ItemDrop()
    {
        // Drops one random item id from the stage's PossibleDrop.
        BattleManager.Instance.DropItem(transform.position, BattleManager.Instance.PossibleDrop[Random.Range(0, BattleManager.Instance.PossibleDrop.Length)]);
    }

    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        // Only a null list is skipped; the code below still reads entry 0.
        if (Target == null)
            return;
        BattleFeedback.Instance.PlaySFXOnce(1);
        Target[0].TakeDamage(
            BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
            BaseStat.BaseTraits.CriticalKnockback);
    }
}

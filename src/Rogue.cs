/*
 * Rogue goes after the weakest opponent in melee and deals half of its boosted power per hit.
 */
using UnityEngine;

public class Rogue : Character
{
    // Start is called before the first frame update
    void Start()
    {
        DelegateInit();
    }

    void DelegateInit()
    {
        OnGetTarget += Targeting;
        OnAttack += Attacking;
    }

    void OnDestroy()
    {
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
    }

    void Targeting()
    {
        // This picks the lowest-health target in LowestHealthOffense order.
        GetTarget(1, OrderMode.LowestHealthOffense, false);

        if (TargetValid)
        {
            // If even the weakest candidate is at full health, targeting falls back to the nearest
            // one.
            if (Target[0].Health >= Target[0].BaseStat.Health)
            {
                GetTarget(1, OrderMode.Nearest, true);
            }
        }
    }

    void Attacking()
    {
        if (Target[0])
        {
            BattleFeedback.Instance.PlaySFXOnce(0);

            bool critical = BattleUtility.Critical(BaseStat.Critical * BoonedCritical);
            Target[0].TakeDamage(BaseStat.Power * BoonedPower * 0.5f, critical, BaseStat.BaseTraits.CriticalKnockback);
        }
    }
}

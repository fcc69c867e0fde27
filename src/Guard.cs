/*
 * Guard hits its nearest target in melee, and from tier 2 a hit can also root and knock the target
 * back.
 */
using UnityEngine;

public class Guard : Character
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
        GetTarget(1, OrderMode.Nearest, false);
    }

    void Attacking()
    {
        if (Target[0])
        {
            BattleFeedback.Instance.PlaySFXOnce(0);

            bool critical = BattleUtility.Critical(BaseStat.Critical * BoonedCritical);
            Target[0].TakeDamage(BaseStat.Power * BoonedPower, critical, BaseStat.BaseTraits.CriticalKnockback);
            // Tier 1 stops after the damage.
            if (Construct.Tier == 1) return;

            // Tier 2 roots and knocks back only on a critical hit. Tier 3 also gets an extra 50
            // percent chance on non-critical hits.
            if (critical || ((Construct.Tier == 3) && BattleUtility.Critical(50)))
            {
                Target[0].Root(1.0f, false);
                Target[0].Knockback(1.5f);
            }
        }
    }
}

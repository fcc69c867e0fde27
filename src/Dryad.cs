/*
 * Dryad strikes its nearest target by spawning a projectile directly at that target's position.
 * The projectile's collision event calls Impact, which deals damage and, above tier 1, may root
 * the struck character.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dryad : Character
{
    public GameObject m_projectile;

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
        GetTarget(1, OrderMode.Nearest, true);
    }

    void Attacking()
    {
        if (Target == null) return;

        BattleFeedback.Instance.PlaySFXOnce(4);
        
        Vector3 dir = new Vector3(1, 0, 0);

        if (transform.position.x > Target[0].transform.position.x)
        {
            dir.x = -1;
        }

        // Spawns the projectile slightly below the target and sets no velocity, so it hits where
        // it lands.
        CollisionEffectTrigger projectile = Instantiate(m_projectile, Target[0].transform.position + new Vector3(0f, -0.02f, 0f), Quaternion.identity).GetComponent<CollisionEffectTrigger>();
        // Impact stays subscribed, so each collision the trigger reports during its 1.5 seconds
        // deals damage.
        projectile.OnCollision += Impact;
        projectile.enabled = true;
        Destroy(projectile.gameObject, 1.5f);
    }

    void Impact(CollisionEffectTrigger trigger, Character other)
    {
        BattleFeedback.Instance.PlaySFXOnce(1);

        // Above tier 1 there is a 30 percent chance to root the struck character for one second.
        if (Construct.Tier > 1)
        {
            if (BattleUtility.Critical(30))
                other.Root(1f, false);
        }

        // Power is multiplied by BoonedPower and then by 0.7, so a base of 10 with a boon factor
        // of 1 deals 7.
        other.TakeDamage(BaseStat.Power * BoonedPower * 0.7f, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);
    }
}

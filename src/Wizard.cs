/*
 * Wizard fires a projectile that explodes on first contact and then damages everything within a
 * tier-scaled radius. The projectile carries two handlers. Impact runs once to stop it, enlarge
 * its collider and play the blast. Damage stays subscribed, so every collision during the
 * explosion hurts and may poison.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Wizard : Character
{
    public GameObject m_projectile;
    public float m_explosionRadius;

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

        CollisionEffectTrigger projectile = Instantiate(m_projectile, transform.position + dir, Quaternion.identity).GetComponent<CollisionEffectTrigger>();
        // Handlers run in subscription order, so Impact stops the projectile before Damage applies
        // to the first character hit.
        projectile.OnCollision += Impact;
        projectile.OnCollision += Damage;
        projectile.enabled = true;
        projectile.SetVelocity(BattleUtility.DirectionNormalized(transform.position, Target[0].transform.position) * 7f);
        // After the spawn frame, the coroutine cancels the projectile's pending Invoke calls and
        // forces its sprite to sort order 1000, above the height-based orders.
        StartCoroutine(CancelLayering(projectile));
        Destroy(projectile.gameObject, 1.5f);
    }
    IEnumerator CancelLayering(CollisionEffectTrigger projectile)
    {
        yield return new WaitForEndOfFrame();
        projectile.CancelInvoke();
        projectile.GetComponentInChildren<SpriteRenderer>().sortingOrder = 1000;

    }

    void Impact(CollisionEffectTrigger trigger, Character other)
    {
        // Removing only Impact makes the explosion trigger once, while Damage keeps firing for
        // each character the enlarged collider reports.
        trigger.OnCollision -= Impact;

        trigger.SetVelocity(Vector2.zero);
        BattleFeedback.Instance.PlaySFXOnce(5);
        // The radius scales with tier. For example, an m_explosionRadius of 0.5 at tier 3 gives
        // 1.5.
        trigger.GetComponent<CircleCollider2D>().radius = m_explosionRadius * Construct.Tier;
        trigger.GetComponent<Animator>().SetTrigger("Blast");
        // The blast lasts 0.2 seconds. This destroy comes before the 1.5-second one set at launch,
        // so it takes effect first.
        Destroy(trigger.gameObject, 0.2f);
    }

    void Damage(CollisionEffectTrigger trigger, Character other)
    {
        other.TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);

        // There is a 50 percent chance to add poison using a fifth of base Power, without the
        // boon, and the values 8 and "WizardPoison".
        if (BattleUtility.Critical(50))
        {
            other.Poison(BaseStat.Power / 5f, 8f, "WizardPoison");
        }
    }
}

/*
 * Enchanter fires projectiles at its nearest target and, from tier 2, periodically pulses an area
 * that boosts the power of characters inside it. Start subscribes the handlers and launches the
 * ActiveBuff coroutine. That coroutine toggles enchantArea, whose collision event calls BuffAlly.
 * Each projectile's collision calls Impact, which damages the character and destroys the
 * projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enchanter : Character
{
    public GameObject m_projectile;
    public GameObject enchantEffect;
    public CollisionEffectTrigger enchantArea;

    // Start is called before the first frame update
    void Start()
    {
        DelegateInit();

        // Tier 1 never starts the pulse, so it only attacks.
        if (Construct.Tier > 1)
            StartCoroutine(ActiveBuff());

        // Instantiate copies enchantEffect, so doubling its scale here enlarges every buff effect
        // spawned afterwards.
        if (Construct.Tier > 2)
            enchantEffect.transform.localScale = enchantEffect.transform.localScale * 2f;
    }

    void DelegateInit()
    {
        enchantArea.OnCollision += BuffAlly;
        OnGetTarget += Targeting;
        OnAttack += Attacking;
    }

    void OnDestroy()
    {
        enchantArea.OnCollision -= BuffAlly;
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

        // Spawns the projectile one unit to the left or right of the caster, on the target's side.
        CollisionEffectTrigger projectile = Instantiate(m_projectile, transform.position + dir, Quaternion.identity).GetComponent<CollisionEffectTrigger>();
        projectile.OnCollision += Impact;
        projectile.enabled = true;
        // At a speed of 5 and a lifetime of 1.5 seconds, a projectile covers at most 7.5 units.
        projectile.SetVelocity(BattleUtility.DirectionNormalized(transform.position, Target[0].transform.position) * 5f);

        Destroy(projectile.gameObject, 1.5f);
    }

    void Impact(CollisionEffectTrigger trigger, Character other)
    {
        // Unsubscribing and destroying the trigger limits each projectile to a single hit.
        trigger.OnCollision -= Impact;
        BattleFeedback.Instance.PlaySFXOnce(1);
        other.TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);
        Destroy(trigger.gameObject);
    }

    IEnumerator ActiveBuff()
    {
        // The cycle lasts 8 seconds: 2.8 idle, 0.2 with the area active, then 5 idle.
        while (true)
        {
            yield return new WaitForSeconds(2.8f);
            // BuffAlly only fires during the 0.2-second window, on collisions the area reports
            // while active.
            enchantArea.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.2f);
            enchantArea.gameObject.SetActive(false);

            yield return new WaitForSeconds(5f);
        }
    }

    private void BuffAlly(CollisionEffectTrigger trigger, Character other)
    {
        other.BoonStat(StatType.Power, "EnchanterPowerBoon", 0.3f, 5f);

        // Attaches a copy of the effect to the buffed character and removes it after one second.
        Transform effect = Instantiate(enchantEffect, other.transform.position + new Vector3(0, -0.02f, 0f), Quaternion.identity).transform;
        SpriteRenderer effRenderer = effect.GetComponentInChildren<SpriteRenderer>();
        effRenderer.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-effect.position.y * 100));
        effect.SetParent(other.gameObject.transform);
        Destroy(effect.gameObject, 1f);
    }
}

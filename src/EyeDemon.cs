/*
 * Runs a melee mob that attacks through a child area: Attacking moves the area 1 unit to the
 * target's side and enables it for 0.1 s. The area's enable-time overlap check calls TriggerAttack
 * for each character inside, and each takes 70% of boosted power.
 */
using UnityEngine;

public class EyeDemon : Character
{
    /// <summary>
    /// Must be assigned before Start, which subscribes to it right away.
    /// </summary>
    public CollisionEffectTrigger attackArea;

    private void Start()
    {
        DelegateInit();
    }
    private void DelegateInit()
    {
        attackArea.OnCollision += TriggerAttack;
        OnGetTarget += Targeting;
        OnAttack += Attacking;
    }
    private void OnDestroy()
    {
        attackArea.OnCollision -= TriggerAttack;
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
    }
    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        if (Target[0].transform)
        {
            attackArea.transform.localPosition =
                new Vector3((Target[0].transform.position.x > transform.position.x) ? 1 : -1, 0, 0);
            attackArea.gameObject.SetActive(true);
            // Called by name, so renaming DisableAttackArea breaks it. Disabling the area lets the
            // next attack fire the overlap check again.
            Invoke("DisableAttackArea", 0.1f);
        }
    }
    private void DisableAttackArea()
    {
        attackArea.gameObject.SetActive(false);
    }

    private void TriggerAttack(CollisionEffectTrigger trigger, Character other)
    {
        other.TakeDamage(BaseStat.Power * BoonedPower * 0.7f,
        BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
        BaseStat.BaseTraits.CriticalKnockback);
        // Uses PlaySFXOnce, where the Barong types call PlaySFXDedicated with the same id.
        BattleFeedback.Instance.PlaySFXOnce(6);
    }
}

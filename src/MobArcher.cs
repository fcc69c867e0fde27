/*
 * Runs a ranged mob. Each attack spawns a projectile 1 unit to the target's side, sends it toward
 * the target with the direction scaled by 10, and lets it live at most 0.5 s. Impact, subscribed
 * to that projectile, deals boosted damage once. At tier 2 and above it also rolls a chance to
 * poison.
 */
using UnityEngine;

public class MobArcher : Character
{
    public GameObject m_projectile;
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
        if (Target == null)
            return;
        BattleFeedback.Instance.PlaySFXOnce(4);
        Vector3 _spawn_defPos = new Vector3(1, 0, 0);
        if (transform.position.x > Target[0].transform.position.x)
        {
            // The spawn offset flips left when the target is to the left, so the shot starts on
            // the facing side.
            _spawn_defPos.x = -1;
        }
        CollisionEffectTrigger _proj = Instantiate(m_projectile, transform.position + _spawn_defPos, Quaternion.identity).
            GetComponent<CollisionEffectTrigger>();
        _proj.OnCollision += Impact;
        _proj.enabled = true;
        _proj.SetVelocity(BattleUtility.DirectionNormalized(transform.position,
            Target[0].transform.position) * 10);
        // A projectile that hits nothing removes itself after 0.5 s.
        Destroy(_proj.gameObject, 0.5f);
    }
    private void Impact(CollisionEffectTrigger trigger, Character other)
    {
        // Unsubscribing first means a projectile that touches several characters hurts only the
        // first.
        trigger.OnCollision -= Impact;
        BattleFeedback.Instance.PlaySFXOnce(1);
        other.TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);
        if(Construct.Tier > 1)
        {
            if (BattleUtility.Critical(20f))
            {
                // Poison scales with base power, not boosted power: Power 50 at tier 3 gives 15
                // over the 5 s argument, with the name used as its key.
                other.Poison(BaseStat.Power * 0.1f * Construct.Tier, 5f, "MobArcherPoison");
            }
        }
        Destroy(trigger.gameObject);
    }
}

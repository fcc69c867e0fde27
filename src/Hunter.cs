/*
 * Hunter shoots fast arrows at its nearest target, and the arrow's tint and piercing depend on
 * tier. Start sets a hue on the arrow material and subscribes the handlers. Attacking launches a
 * projectile whose collision event calls Impact.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hunter : Character
{
    public GameObject m_projectile;

    [SerializeField]
    private Material m_arrowMaterial;

    // Start is called before the first frame update
    void Start()
    {
        // Tiers 1 to 3 set hues of 0, -0.3 and -0.5. Any other tier leaves the material's current
        // _Hue in place.
        switch (Construct.Tier)
        {
            case 1:
                m_arrowMaterial.SetFloat("_Hue", 0f);
                break;
            case 2:
                m_arrowMaterial.SetFloat("_Hue", -0.3f);
                break;
            case 3:
                m_arrowMaterial.SetFloat("_Hue", -0.5f);
                break;
            default:
                break;
        }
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

        // Spawns the arrow one unit to the left or right of the Hunter, on the target's side.
        CollisionEffectTrigger projectile = Instantiate(m_projectile, transform.position + dir, Quaternion.identity).GetComponent<CollisionEffectTrigger>();
        projectile.OnCollision += Impact;
        projectile.enabled = true;
        // At a speed of 10 and a lifetime of 1 second, an arrow reaches at most 10 units.
        projectile.SetVelocity(BattleUtility.DirectionNormalized(transform.position, Target[0].transform.position) * 10f);

        Destroy(projectile.gameObject, 1f);
    }

    void Impact(CollisionEffectTrigger trigger, Character other)
    {
        BattleFeedback.Instance.PlaySFXOnce(1);
        other.TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);

        // Below tier 3 the arrow is spent on its first hit. At tier 3 it stays subscribed and
        // alive, so it damages each character it touches until its timed destroy.
        if (Construct.Tier < 3)
        {
            trigger.OnCollision -= Impact;
            Destroy(trigger.gameObject);
        }
    }
}

/*
 * Lancer attacks by briefly enabling a collision area beside itself. Every character the area
 * reports during that window takes damage through TriggerAttack.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lancer : Character
{
    public CollisionEffectTrigger lanceArea;
    // Start is called before the first frame update
    void Start()
    {
        DelegateInit();

        // Tier 3 and above doubles the area's scale, so it reaches more characters.
        if (Construct.Tier > 2)
            lanceArea.transform.localScale = lanceArea.transform.localScale * 2f;
    }

    void DelegateInit()
    {
        lanceArea.OnCollision += TriggerAttack;
        OnGetTarget += Targeting;
        OnAttack += Attacking;
    }

    void OnDestroy()
    {
        lanceArea.OnCollision -= TriggerAttack;
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
    }

    void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, false);
    }

    void Attacking()
    {
        if (Target[0].transform)
        {
            // Places the area one unit to the right if the target is to the right, otherwise one
            // unit to the left.
            lanceArea.transform.localPosition = new Vector3(Target[0].transform.position.x > transform.position.x ? 1 : -1, 0, 0);
            lanceArea.gameObject.SetActive(true);
            // Invoke looks the method up by name, so renaming DisableLanceArea breaks this call
            // without a compile error.
            Invoke("DisableLanceArea", 0.1f);
        }
    }

    void DisableLanceArea()
    {
        lanceArea.gameObject.SetActive(false);
    }

    void TriggerAttack(CollisionEffectTrigger trigger, Character other)
    {
        // Each character hit takes 0.7 of the boosted power.
        other.TakeDamage(BaseStat.Power * BoonedPower * 0.7f, BattleUtility.Critical(BaseStat.Critical * BoonedCritical), BaseStat.BaseTraits.CriticalKnockback);
        BattleFeedback.Instance.PlaySFXOnce(0);
    }
}

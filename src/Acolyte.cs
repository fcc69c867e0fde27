/*
 * Acolyte heals the most injured characters and, when none need healing, turns on the opposing
 * side. Targeting runs through the OnGetTarget delegate and fills Target. Attacking runs through
 * OnAttack, reads that list, heals each entry and attaches a short-lived heal effect to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Acolyte : Character
{
    public GameObject healEffect;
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
        // Tier 2 gets one target and every other tier gets three, ordered by LowestHealthSupport.
        GetTarget(Construct.Tier == 2 ? 1 : 3, OrderMode.LowestHealthSupport, true);

        // Target[0] heads the lowest-health ordering, so if it is at full health nobody in the
        // selection needs healing.
        if (Target[0].Health >= Target[0].BaseStat.Health) 
        {
            // Counts the opposing side's list; with nobody left there, Target is cleared rather
            // than kept on healthy characters.
            if ((isAlly ? BattleManager.Instance.enemies.Count : BattleManager.Instance.allies.Count) > 0)
                GetTarget(3, OrderMode.Front, true);
            else
                Target = null;
        }
    }

    void Attacking()
    {
        bool healed = false;

        if (!Target[0])
        {
            Target = null;
            return;
        }

        // This repeats the full-health check, which clears Target instead of wasting a heal.
        if (Target[0].Health >= Target[0].BaseStat.Health)
        {
            Target = null;
            return;
        }

        foreach (Character t in Target)
        {
            if (!t) continue;

            // Only targets whose TakeHeal returns true get an effect and count toward the sound.
            if (t.TakeHeal(BaseStat.Power + BoonedPower))
            {
                Transform effect = Instantiate(healEffect, t.transform.position + new Vector3(0, -0.02f, -1f), Quaternion.identity).transform;
                SpriteRenderer effRenderer = effect.GetComponentInChildren<SpriteRenderer>();
                // Derives sort order from height. For example, y = 1.5 gives -150, floored to
                // -150, then abs gives 150.
                effRenderer.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-effect.position.y * 100));
                effect.SetParent(t.gameObject.transform);
                Destroy(effect.gameObject, 1f);
                healed = true;
            }
        }

        if (healed)
        {
            BattleFeedback.Instance.PlaySFXOnce(2);
        }
    }
}

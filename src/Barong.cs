/*
 * Runs a boss that strikes through a short-lived melee area, calls minion groups and enrages once
 * at low health. Start wires the event handlers and starts two coroutines: RageCheck polls health,
 * and MinionCall spawns groups until rage is set or the boss is found dead. The shared rage flag
 * ends both loops. Attacking moves and enables attackArea, whose enable-time overlap check calls
 * TriggerAttack for each character hit. Dying adds CharacterFlee.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Class of Barong, test case battle event (boss)
/// barong have melee attack,
/// have extra trigger on 30% HP, call minion every 15-25 second,
/// if character dead it will run away.
/// </summary>
public class Barong : Character
{
    [SerializeField] private CollisionEffectTrigger attackArea;
    /// <summary>
    /// Indexed with Random.Range(0, 3), so at least three ids must be set.
    /// </summary>
    [SerializeField] private int[] minionID;
    private bool rage = false;
    private void Start()
    {
        DelegateInit();
        StartCoroutine(MinionCall());
        StartCoroutine(RageCheck());
    }
    private void DelegateInit()
    {
        attackArea.OnCollision += TriggerAttack;
        OnGetTarget += Targeting;
        OnAttack += Attacking;
        OnDead += Flee;
    }
    private void OnDestroy()
    {
        attackArea.OnCollision -= TriggerAttack;
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
        OnDead -= Flee;
    }
    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        if(Target[0].transform)
        {
            // Puts the area 1.5 units on the target's side; a target at exactly the same x gets
            // the left side.
            attackArea.transform.localPosition =
                new Vector3((Target[0].transform.position.x > transform.position.x) ? 1.5f : -1.5f, 0, 0);
            attackArea.gameObject.SetActive(true);
            // Looked up by name, so renaming DisableAttackArea breaks it. Turning the area off
            // lets the next SetActive(true) run its enable-time overlap check again.
            Invoke("DisableAttackArea", 0.1f);
        }
    }
    private void DisableAttackArea()
    {
        attackArea.gameObject.SetActive(false);
    }

    private void TriggerAttack(CollisionEffectTrigger trigger, Character other)
    {
        // Deals 70% of boosted power: Power 100 with BoonedPower 1.2 gives 84.
        other.TakeDamage(BaseStat.Power * BoonedPower * 0.7f,
        BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
        BaseStat.BaseTraits.CriticalKnockback);
        BattleFeedback.Instance.PlaySFXDedicated(6);
    }

    private IEnumerator RageCheck()
    {
        yield return new WaitForSeconds(2f);
        // First check after 2 s, then once a second; once rage is set, the four boons are applied
        // once and the loop ends.
        while (!rage)
        {
            if(Health / BaseStat.Health < 0.3f)
            {
                rage = true;
                BoonStat(StatType.AttackRate, "Rage", 1f, 200f);
                BoonStat(StatType.Power, "RageAttack", 0.5f, 200f);
                BoonStat(StatType.Defense, "RageDefense", 0.25f, 200f);
                BoonStat(StatType.MoveSpeed, "RageMove", 1f, 200f);
            }
            yield return new WaitForSeconds(1f);
        }
    }
    private IEnumerator MinionCall()
    {
        while (!rage)
        {
            // Random.Range(4, 6) returns 4 or 5 and is drawn again at each loop test.
            for (int i = 0; i < Random.Range(4, 6); i++)
            {
                if (CurrentState == CharacterState.Dead)
                {
                    yield break;
                }
                else
                {
                    BattleManager.Instance.waveHandler.Spawn(
                    new CharacterConstruct(false, minionID[Random.Range(0, 3)],
                    Construct.Tier,
                    Construct.CharacterExperience / 10,
                    new List<int>(1), 0), false);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            // Once rage is set, one more 15 to 25 s wait passes before this loop stops.
            yield return new WaitForSeconds(Random.Range(15f, 25f));
        }
    }
    private void Flee()
    {
        // The added component keeps the body walking sideways from now on.
        gameObject.AddComponent<CharacterFlee>();
    }
}

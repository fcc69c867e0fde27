/*
 * Runs a larger boss in the same way as Barong: the melee area sits 3 units to the target's side,
 * every hit spawns a mirrored smoke effect, and BossPerk runs when it is killed. RageCheck applies
 * the four rage boons once below 30% health. MinionCall ignores rage and keeps spawning groups of
 * 4 or 5 minions every 15 to 25 s until it finds the boss dead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GorillaBarong : Character
{
    [SerializeField] private CollisionEffectTrigger attackArea;
    [SerializeField] private GameObject blastSmoke;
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
        OnKilled += BossPerk;
    }
    private void OnDestroy()
    {
        attackArea.OnCollision -= TriggerAttack;
        OnGetTarget -= Targeting;
        OnAttack -= Attacking;
        OnKilled -= BossPerk;
    }
    private void Targeting()
    {
        GetTarget(1, OrderMode.Nearest, true);
    }
    private void Attacking()
    {
        if(Target[0].transform)
        {
            attackArea.transform.localPosition =
                new Vector3((Target[0].transform.position.x > transform.position.x) ? 3 : -3, 0, 0);
            attackArea.gameObject.SetActive(true);
            // Switching the area off after 0.1 s is what lets the next attack fire its overlap
            // check again.
            Invoke("DisableAttackArea", 0.1f);
        }
    }
    private void DisableAttackArea()
    {
        attackArea.gameObject.SetActive(false);
    }

    private void TriggerAttack(CollisionEffectTrigger trigger, Character other)
    {
        GameObject _vfx_smk = Instantiate(blastSmoke, transform.position, Quaternion.identity);
        // Scale x of -1 mirrors the smoke when the target stands to the right of the boss.
        _vfx_smk.transform.localScale = new Vector3((transform.position.x > other.transform.position.x) ? 1 : -1, 1, 1);
        // The smoke clone removes itself after 2 s.
        Destroy(_vfx_smk, 2);
        other.TakeDamage(BaseStat.Power * BoonedPower * 0.7f,
        BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
        BaseStat.BaseTraits.CriticalKnockback);
        BattleFeedback.Instance.PlaySFXDedicated(6);
    }
    private IEnumerator RageCheck()
    {
        yield return new WaitForSeconds(2f);
        while (!rage)
        {
            // Checked first after 2 s, then once a second, and applied only once.
            if (Health / BaseStat.Health < 0.3f)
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
        // Unlike Barong, rage does not stop the calls; death is checked only before each spawn.
        while (true)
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
            yield return new WaitForSeconds(Random.Range(15f, 25f));
        }
    }
}

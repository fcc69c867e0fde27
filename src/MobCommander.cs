/*
 * Runs a boss enemy on top of Character. It targets the nearest opponent and attacks by flashing a
 * short-lived attack area toward the target. It enrages once when its health falls low, and it
 * periodically summons minions through the wave handler until it is dead. Handlers are subscribed
 * in Start and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MobCommander : Character
{
  public CollisionEffectTrigger attackArea;
  [SerializeField] private int[] minionID;

  private void Start()
  {
    DelegateInit();
    StartCoroutine(RageCheck());
    StartCoroutine(MinionCall());
  }

  private bool rage;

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
    if (Target[0].transform)
    {
      // The area sits one unit left or right of the commander, on the target's side, for 0.1 s.
      attackArea.transform.localPosition =
        new Vector3(Target[0].transform.position.x > transform.position.x ? 1 : -1, 0, 0);
      attackArea.gameObject.SetActive(true);
      Invoke(nameof(DisableAttackArea), .1f);
    }
  }

  private void DisableAttackArea()
  {
    attackArea.gameObject.SetActive(false);
  }

  private void TriggerAttack(CollisionEffectTrigger trigger, Character other)
  {
    // Each hit deals 70% of boosted Power.
    other.TakeDamage(BaseStat.Power * BoonedPower * .7f, BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
      BaseStat.BaseTraits.CriticalKnockback);
    BattleFeedback.Instance.PlaySFXDedicated(6);
  }

  private IEnumerator RageCheck()
  {
    yield return new WaitForSeconds(2f);
    while (!rage)
    {
      // Example: base health 1000 with current health 290 gives 0.29, which enrages; the loop then
      // stops.
      if (Health / BaseStat.Health < .3f)
      {
        rage = true;
        BoonStat(StatType.AttackRate, "Rage", 1, 200);
        BoonStat(StatType.MoveSpeed, "RageMove", 1, 200);
      }

      yield return new WaitForSeconds(1f);
    }
  }

  private IEnumerator MinionCall()
  {
    while (true)
    {
      // The bound is rerolled on every check, so a burst spawns two to four minions, 0.2 s apart.
      for (var i = 0; i < Random.Range(2, 5); i++)
      {
        if (CurrentState == CharacterState.Dead) yield break;
        BattleManager.Instance.waveHandler.Spawn(
          new CharacterConstruct(false, minionID[Random.Range(0, 3)], Construct.Tier, Construct.CharacterExperience / 10,
            new List<int>(1), 0), false);
        yield return new WaitForSeconds(.2f);
      }

      yield return new WaitForSeconds(Random.Range(12f, 20f));
    }
  }
}

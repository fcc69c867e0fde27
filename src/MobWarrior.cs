/*
 * Runs a melee enemy that targets the nearest opponent and hits its first target with full boosted
 * Power and a critical roll, playing a sound on each attack.
 */
using UnityEngine;

public class MobWarrior : Character
{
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
    if (Target == null) return;
    BattleFeedback.Instance.PlaySFXOnce(1);
    Target[0].TakeDamage(BaseStat.Power * BoonedPower, BattleUtility.Critical(BaseStat.Critical * BoonedCritical),
      BaseStat.BaseTraits.CriticalKnockback);
  }
}

/*
 * On release, spawns the effect once at the item's own position, deals 80 damage to each target
 * still present, and destroys the item half a second later.
 */
using UnityEngine;

public class ConsumeableMeteor : BaseConsumeable
{
  private void Start()
  {
    OnRelease += Action;
  }

  private void OnDestroy()
  {
    OnRelease -= Action;
  }

  private void Action()
  {
    Instantiate(OnTargetEffect, transform.position, Quaternion.identity);
    BattleFeedback.Instance.PlaySFXOnce(0);
    foreach (var c in Target)
    {
      if (!c) continue;
      c.TakeDamage(80, false, false);
    }

    Destroy(gameObject, .5f);
  }
}

/*
 * On release, applies a negative MoveSpeed boon under the key ConsumeableSlow to each target still
 * present, then destroys the item after half a second.
 */
using UnityEngine;

public class ConsumeableSlow : BaseConsumeable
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
    BattleFeedback.Instance.PlaySFXOnce(5);
    foreach (var c in Target)
    {
      if (!c) continue;
      c.BoonStat(StatType.MoveSpeed, "ConsumeableSlow", -.6f, 10);
    }

    Destroy(gameObject, .5f);
  }
}

/*
 * On release, plays a sound and raises Power on each target still present under the key
 * ConsumeablePower, with a one-second effect attached to each target.
 */
using UnityEngine;

public class ConsumeableAttackBuff : BaseConsumeable
{
  private void Start()
  {
    OnRelease += Power;
  }

  private void OnDestroy()
  {
    OnRelease -= Power;
  }

  private void Power()
  {
    BattleFeedback.Instance.PlaySFXOnce(2);
    foreach (var c in Target)
    {
      if (!c) continue;
      c.BoonStat(StatType.Power, "ConsumeablePower", .4f, 15);
      var fxSpawn = Instantiate(OnTargetEffect, c.transform.position + new Vector3(0, -.02f, -1), Quaternion.identity)
        .transform;
      // Sorting order comes from height: y -1.23 gives 123, and y 0.5 gives 50.
      fxSpawn.GetComponentInChildren<SpriteRenderer>().sortingOrder =
        Mathf.Abs(Mathf.FloorToInt(-fxSpawn.position.y * 100));
      fxSpawn.SetParent(c.gameObject.transform);
      Destroy(fxSpawn.gameObject, 1);
    }

    Destroy(gameObject, .5f);
  }
}

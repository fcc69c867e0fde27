/*
 * On release, plays a sound and raises Defense on each target still present under the key
 * ConsumeableDefense, with a one-second effect attached to each target.
 */
using UnityEngine;

public class ConsumeableDefenseBuff : BaseConsumeable
{
  private void Start()
  {
    OnRelease += Defense;
  }

  private void OnDestroy()
  {
    OnRelease -= Defense;
  }

  private void Defense()
  {
    BattleFeedback.Instance.PlaySFXOnce(2);
    foreach (var c in Target)
    {
      if (!c) continue;
      c.BoonStat(StatType.Defense, "ConsumeableDefense", .4f, 15);
      var fxSpawn = Instantiate(OnTargetEffect, c.transform.position + new Vector3(0, -.02f, -1), Quaternion.identity)
        .transform;
      // Sorting order comes from height: y -0.8 gives 80, and y 1.5 gives 150.
      fxSpawn.GetComponentInChildren<SpriteRenderer>().sortingOrder =
        Mathf.Abs(Mathf.FloorToInt(-fxSpawn.position.y * 100));
      fxSpawn.SetParent(c.gameObject.transform);
      Destroy(fxSpawn.gameObject, 1);
    }

    Destroy(gameObject, .5f);
  }
}

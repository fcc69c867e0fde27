/*
 * On release, heals each collected target by half its base health and destroys the item half a
 * second later.
 */
using UnityEngine;

public class ConsumeablePotion : BaseConsumeable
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
    BattleFeedback.Instance.PlaySFXOnce(2);
    foreach (var c in Target)
    {
      // The effect spawns only when TakeHeal returns true; for example, a base health of 300 heals
      // 150.
      if (c && c.TakeHeal(c.BaseStat.Health / 2))
      {
        var fxSpawn = Instantiate(OnTargetEffect, c.transform.position + new Vector3(0, -.02f, -1),
          Quaternion.identity).transform;
        fxSpawn.GetComponentInChildren<SpriteRenderer>().sortingOrder =
          Mathf.Abs(Mathf.FloorToInt(-fxSpawn.position.y * 100));
        fxSpawn.SetParent(c.gameObject.transform);
        Destroy(fxSpawn.gameObject, 1);
      }
    }

    Destroy(gameObject, .5f);
  }
}

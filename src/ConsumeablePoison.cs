/*
 * On release, plays a sound, applies Poison under the key ConsumeablePoison to each target still
 * present, and destroys the item half a second later.
 */
using UnityEngine;

public class ConsumeablePoison : BaseConsumeable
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
      c.Poison(15, 5, "ConsumeablePoison");
    }

    Destroy(gameObject, .5f);
  }
}

/*
 * Drives a consumable as a drag-and-drop item. Pointer enter and exit from an EventTrigger show
 * the item and start a coroutine that makes it follow the mouse. 2D triggers gather characters of
 * the chosen side into Target. A mouse-up either runs the subscribed OnRelease handlers or refunds
 * the item's stock and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseConsumeable : MonoBehaviour
{
  [SerializeField] private int itemID;
  [SerializeField] private bool targetAlly;
  public GameObject OnTargetEffect;
  public float yThreshold;
  private List<Character> m_target = new List<Character>();
  public List<Character> Target => m_target;
  private SpriteRenderer[] rend;
  private bool isValid;
  private Vector3 newPos;

  public void Init(EventTrigger et)
  {
    rend = GetComponentsInChildren<SpriteRenderer>();
    foreach (var sr in rend)
      sr.sortingOrder = 50;

    var enter = new EventTrigger.Entry {eventID = EventTriggerType.PointerEnter};
    enter.callback.AddListener((eventData) => { Enter(); });
    et.triggers.Add(enter);
    var exit = new EventTrigger.Entry {eventID = EventTriggerType.PointerExit};
    // Exit is delayed 0.1 s, and a re-entry within that time cancels it, so the item does not
    // flicker.
    exit.callback.AddListener((eventData) => { Invoke(nameof(Exit), .1f); });
    et.triggers.Add(exit);

    OnPress?.Invoke();
  }

  public delegate void PressAction();

  public event PressAction OnPress;

  public delegate void HoldAction();

  public event HoldAction OnHold;

  public delegate void ReleaseAction();

  public event ReleaseAction OnRelease;

  private void Update()
  {
    if (Input.GetMouseButtonUp(0))
      Release();
  }

  private void Enter()
  {
    // A re-entry cancels a pending Exit and keeps the Hold already running.
    CancelInvoke(nameof(Exit));
    if (isValid) return;
    Show(true);
    StartCoroutine(Hold());
  }

  private void Exit()
  {
    Show(false);
  }

  private void Show(bool active)
  {
    isValid = active;
    foreach (var sr in rend)
      sr.enabled = isValid;
  }

  private IEnumerator Hold()
  {
    while (isValid)
    {
      newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      newPos.z = 0;
      // Example: with yThreshold 2, a mouse at world y 3.5 puts the item at y 2.
      newPos.y = Mathf.Clamp(newPos.y, -5, yThreshold);
      transform.position = newPos;
      OnHold?.Invoke();
      yield return null;
    }
  }

  private void Release()
  {
    // Clearing isValid also ends the Hold coroutine on its next frame.
    if (isValid && OnRelease != null)
    {
      OnRelease.Invoke();
      isValid = false;
    }
    else
    {
      // With no valid hover or no handler, the item is refunded: its library stock goes up by one
      // and the battle UI is refreshed.
      GameManager.Instance.gameLibrary.ItemLibrary.ConsumeableItem(itemID).Stock++;
      BattleManager.Instance.RefreshItemStock();
      Destroy(gameObject);
    }
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    var chr = other.GetComponent<Character>();
    // Only characters whose isAlly equals targetAlly are collected, but leaving removes a
    // character of either side.
    if (chr && chr.isAlly == targetAlly) m_target.Add(chr);
  }

  private void OnTriggerExit2D(Collider2D other)
  {
    var chr = other.GetComponent<Character>();
    if (chr) m_target.Remove(chr);
  }

  private void UpdateLayer()
  {
    foreach (var sr in rend)
      sr.sortingOrder = Mathf.Abs(Mathf.FloorToInt(-transform.position.y * 100));
  }
}

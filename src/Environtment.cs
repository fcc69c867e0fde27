/*
 * Groups five scenery layers so they can be shown or hidden together.
 */
using UnityEngine;

public class Environtment : MonoBehaviour
{
	public Transform foreGround;
	public Transform middleGround;
	public Transform backGround1;
	public Transform backGround2;
	public Transform backGround3;

	public void ToggleVisibility (bool value) {
		foreGround.gameObject.SetActive(value);
		middleGround.gameObject.SetActive(value);
		backGround1.gameObject.SetActive(value);
		backGround2.gameObject.SetActive(value);
		backGround3.gameObject.SetActive(value);
	}

	/// <summary>
	/// Scrolls with parallax: the foreground moves by value, while the first and second backgrounds
	/// move the opposite way by a quarter of value and by value/1.5. The other layers stay put.
	/// </summary>
	public void Translate(float value) {
		foreGround.Translate(new Vector2(value, 0));
		backGround1.Translate(new Vector2(-value / 4, 0));
		backGround2.Translate(new Vector2(-value / 1.5f, 0));
	}
}

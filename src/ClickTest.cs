/*
 * Logs the name of the object a pointer press lands on. It first adds a Physics2DRaycaster to the
 * main camera if the scene has none, because 2D colliders receive pointer events only through one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class ClickTest : MonoBehaviour, IPointerDownHandler
{
    void Start()
    {
        addPhysics2DRaycaster();
    }
    
    private void addPhysics2DRaycaster()
	{
        Physics2DRaycaster physicsRaycaster = GameObject.FindObjectOfType<Physics2DRaycaster>();
		if (physicsRaycaster == null)
		{
			Camera.main.gameObject.AddComponent<Physics2DRaycaster>();
		}
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("Clicked: " + eventData.pointerCurrentRaycast.gameObject.name);
    }
}

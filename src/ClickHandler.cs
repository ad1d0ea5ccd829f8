/*
 * Forwards UI pointer down and up on this object to two inspector-assigned UnityEvents, skipping
 * either one when it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public UnityEvent PointerDown;
	public UnityEvent PointerUp;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (PointerDown != null) {
			PointerDown.Invoke ();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (PointerUp != null) {
			PointerUp.Invoke();
		}
	}

}

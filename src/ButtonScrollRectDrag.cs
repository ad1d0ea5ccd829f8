/*
 * Lets a button inside a scroll view hand drag and scroll gestures to the nearest ScrollRect on
 * this object or its parents, while still reporting taps through onClick. Pointer down clears the
 * dragged flag and any OnDrag sets it. The click relay fires only if no drag happened since the
 * last pointer down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonScrollRectDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, IPointerClickHandler
{
	public UnityEvent onClick;

	private ScrollRect mScrollRect;

	private bool mDragged = false;
	private Button mButton;

	// Use this for initialization
	void Start ()
	{
		mScrollRect = gameObject.GetComponentInParent<ScrollRect> ();
		mButton = GetComponent<Button>();
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		mScrollRect.OnBeginDrag (eventData);
	}

	public void OnDrag (PointerEventData eventData)
	{
		mScrollRect.OnDrag (eventData);
		mDragged = true;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		mScrollRect.OnEndDrag (eventData);
	}

	public void OnScroll (PointerEventData data)
	{
		mScrollRect.OnScroll (data);
	}

	public void OnPointerClick (PointerEventData data)
	{
		if (!mDragged) {
			onClick.Invoke();
		}
	}

	public void OnPointerDown (PointerEventData data)
	{
		mDragged = false;
	}

	public void OnPointerUp(PointerEventData data)
	{

	}
}

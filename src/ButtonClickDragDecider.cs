/*
 * Relays UI pointer and drag events on this object to inspector-assigned UnityEvents, each
 * carrying the original PointerEventData. A dragging flag ties the handlers together: it is set in
 * OnBeginDrag and cleared in OnEndDrag. While it is set, click and pointer-down events are not
 * forwarded, while drag events always are.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonClickDragDecider : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[System.Serializable]
	public class OnPointerClickCustom : UnityEvent<PointerEventData>{}
	public OnPointerClickCustom onPointerClick;

	[System.Serializable]
	public class OnPointerDownCustom : UnityEvent<PointerEventData>{}
	public OnPointerDownCustom onPointerDown;

	[System.Serializable]
	public class OnBeginDragCustom : UnityEvent<PointerEventData>{}
	public OnBeginDragCustom onBeginDrag;

	[System.Serializable]
	public class OnEndDragCustom : UnityEvent<PointerEventData>{}
	public OnEndDragCustom onEndDrag;

	[System.Serializable]
	public class OnDragCustom : UnityEvent<PointerEventData>{}
	public OnDragCustom onDrag;

	/// <summary>
	/// True from OnBeginDrag until OnEndDrag; a click or pointer down arriving in that span is
	/// dropped.
	/// </summary>
	private bool mDragging;

	public void OnPointerClick(PointerEventData eventData)
	{
		Debug.Log("click");

		if (!mDragging) {
			onPointerClick.Invoke(eventData);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!mDragging) {
			onPointerDown.Invoke(eventData);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		Debug.Log("beginDrag");
		// Set before onBeginDrag listeners run, so any click that comes during their handling is
		// already blocked.
		mDragging = true;

		onBeginDrag.Invoke(eventData);
	}


	public void OnDrag(PointerEventData eventData)
	{
		onDrag.Invoke(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		Debug.Log("endDrag");
		// Cleared before onEndDrag is raised; clicks arriving after this point are forwarded
		// again.
		mDragging = false;

		onEndDrag.Invoke(eventData);
	}
}

/*
 * Raises OnPress when a pointer goes down on this object, without waiting for release.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PressHandler : MonoBehaviour, IPointerDownHandler
{	
	public ButtonPressEvent OnPress = new ButtonPressEvent();

	public void OnPointerDown (PointerEventData eventData)
	{
		// Call the OnPress event
		OnPress.Invoke();
	}
	
	/// <summary>
	/// Serializable so listeners can be wired in the Inspector.
	/// </summary>
	[System.Serializable]
	public class ButtonPressEvent : UnityEngine.Events.UnityEvent {}
}

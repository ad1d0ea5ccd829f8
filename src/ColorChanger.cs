/*
 * Cross-fades a UI graphic to a random color, strong or plain, over a random duration from
 * colorChangeDurationRange, then repeats. The loop begins on enable when startOnEnable is set, or
 * through StartColorChange, and does nothing without a graphic.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ColorChanger : MonoBehaviour
{
	
	public UnityEngine.UI.MaskableGraphic graphics;
	public RangeFloat colorChangeDurationRange = new RangeFloat(1, 1);
	public bool useStrongColor = true;

	public bool startOnEnable = true;

	void Awake ()
	{
		if (graphics == null)
		{
			graphics = GetComponent<MaskableGraphic>();
		}
	}

	// Use this for initialization
	void OnEnable ()
	{
		if (graphics == null)
		{
			return;
		}

		if (startOnEnable)
		{
			StartCoroutine(ColorChangeLoop());
		}
	}

	public void StartColorChange()
	{
		if (graphics == null)
		{
			return;
		}

		StartCoroutine(ColorChangeLoop());
	}

	IEnumerator ColorChangeLoop ()
	{
		float duration = colorChangeDurationRange.Random();
		graphics.CrossFadeColor(
			useStrongColor ? CommonFunction.RandomStrongColor() : CommonFunction.RandomColor(), 
			duration, 
			true, 
			true,
			true);

		yield return new WaitForSeconds(duration);
		// Each pass starts a new coroutine instead of looping in place, so every StartColorChange
		// call begins its own independent loop.
		StartCoroutine(ColorChangeLoop());
	}
}

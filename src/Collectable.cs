/*
 * Fades a canvas group and/or sprite by distance while distance blending is on. The distance goes
 * through fadeDistanceRange.PercentFromValue, and that result through blendRange.ValueFromPercent,
 * to give the alpha. With onlyGrow, the highest alpha reached since the last enable is kept, so
 * the object never fades back down.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
	public bool onlyGrow;

	public bool DistanceBlending
	{
		get
		{
			return mDistanceBlending;
		}
	}

	[Header("Collectable Settings")]
	public RangeFloat fadeDistanceRange = new RangeFloat (0, 3, false);
	public RangeFloat blendRange = new RangeFloat (0.1F, 1F, false);

	public CanvasGroup canvasGroup;
	public SpriteRenderer spriteRenderer;

	/// <summary>
	/// Peak alpha applied since OnEnable, which resets it to 0.
	/// </summary>
	private float highestValue;
	private bool mDistanceBlending;

	public void SetDistanceBlending (bool active)
	{
		mDistanceBlending = active;
	}

	public void RefreshCollectableVisibility (float distance = 0F)
	{
		if (!mDistanceBlending) {
			return;
		}

		float percentage = fadeDistanceRange.PercentFromValue (distance);
		float alphaToSet = blendRange.ValueFromPercent (percentage);

		// Only grow appearance based on distance.
		if (onlyGrow) {
			// A value below the stored peak is ignored and the peak is applied again; for example,
			// alphas 0.4 then 0.2 leave 0.4.
			if (highestValue < alphaToSet) {
				highestValue = alphaToSet;

				if (canvasGroup != null) {
					canvasGroup.alpha = alphaToSet;
				}

				if (spriteRenderer != null) {
					spriteRenderer.color = spriteRenderer.color.SetAlpha (alphaToSet);
				}
			} else {
				if (canvasGroup != null) {
					canvasGroup.alpha = highestValue;
				}

				if (spriteRenderer != null) {
					spriteRenderer.color = spriteRenderer.color.SetAlpha (highestValue);
				}
			}
		} else {
			if (canvasGroup != null) {
				canvasGroup.alpha = alphaToSet;
			}

			if (spriteRenderer != null) {
				spriteRenderer.color = spriteRenderer.color.SetAlpha (alphaToSet);
			}
		}
	}

	private void OnEnable ()
	{
		highestValue = 0;
	}
}

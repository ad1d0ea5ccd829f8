/*
 * Drives a set of independent, randomized ambient animations on a UI canvas group, a raw image and
 * its mask, and an effect camera, using DOTween for each change. StartEffectLoopRoutine launches
 * one self-restarting coroutine per enabled effect. Each one picks a random target and duration,
 * waits for its tween, pauses a random time, then starts a fresh copy of itself and stores that
 * new handle in its Coroutine field. StopEffectsLoop halts those chains and kills their tweens,
 * End hides everything at once, and DimOut fades out while mStartPossible makes any new start wait
 * until the fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class BackgroundEffects : MonoBehaviour
{
	/// <summary>
	/// Multiplier on the drawn targets for camera movement, camera Z rotation and UV movement; at 0
	/// those effects settle at the origin, at zero angle or at UV position zero.
	/// </summary>
	public float effectIntensity;

	[Header("Visibility")]
	public float visibilityPropability = 0.7f;
	public RangeFloat visibilityRange = new RangeFloat(0f, 1f);
	public RangeFloat visibilityChangeDurationRange = new RangeFloat(1f, 10f);
	public RangeFloat visibilityPauseRange = new RangeFloat(0f, 20f);
	public Ease visibilityEase = Ease.Linear;
	public CanvasGroup canvasGroup;
	/// <summary>
	/// Each effect keeps a Tweener and Coroutine pair like this one; the Coroutine field holds the
	/// newest link of the self-restarting chain so StopEffectsLoop can stop it, and the Tweener is
	/// killed and nulled there.
	/// </summary>
	private Tweener visibilityTweener;
	private Coroutine visibilityCoroutine;

	[Header("Color Change")]
	public RawImage rawImage;
	public bool colorChangeActive = false;
	public bool colorize = false;
	public RangeFloat alphaRange = new RangeFloat(0.5f, 1f);
	public RangeFloat colorChangeDurationRange = new RangeFloat(1f, 10f);
	public RangeFloat colorChangePauseRange = new RangeFloat(0f, 20f);
	public Ease colorChangeEase = Ease.Linear;
	private Tweener colorChangeTweener;
	private Coroutine colorChangeCoroutine;

	[Space]
	[Header("Camera Settings")]
	public Camera effectCamera;
	public bool cameraOrtographicSizeChangeActive = true;
	public RangeFloat ortographicSizeRange = new RangeFloat(3f, 7f);
	public RangeFloat ortographicSizeChangeDurationRange = new RangeFloat(1f, 10f);
	public RangeFloat ortographicSizeChangePauseRange = new RangeFloat(0f, 20f);
	public Ease ortographicSizeChangeEase = Ease.Linear;
	private Tweener ortographicSizeChangeTweener;
	private Coroutine ortographicSizeChangeCoroutine;
	[Space]
	public RangeVector2 cameraMovementRange = new RangeVector2(-0.5f.FillVector2(), 0.5f.FillVector2());
	public RangeFloat cameraMovementDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat cameraMovementPauseRange = new RangeFloat(0f, 20f);
	public Ease cameraMovementEase = Ease.Linear;
	private Tweener cameraMovementTweener;
	private Coroutine cameraMovementCoroutine;
	[Space]
	public float cameraRotationProbability = 0.5f;
	public RangeFloat cameraRotationRange = new RangeFloat(-180f, 180f);
	public RangeFloat cameraRotationDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat cameraRotationPauseRange = new RangeFloat(0f, 20f);
	public Ease cameraRotationEase = Ease.Linear;
	private Tweener cameraRotationTweener;
	private Coroutine cameraRotationCoroutine;
	[Space]
	public bool cameraColorChangeActive = true;
	public bool cameraColorize = false;
	/// <summary>
	/// Target color for the non-colorizing branches of CameraColorChangeRoutine; when
	/// cameraColorize is off only its alpha is used.
	/// </summary>
	public Color cameraDefaultColor = Color.white;
	public float cameraAlphaChangePropability = 0.5f;
	public RangeFloat cameraAlphaRange = new RangeFloat(0f, 1f);
	public float cameraColorChangePropability = 0.5f;
	public RangeFloat cameraColorChangeDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat cameraColorChangePauseRange = new RangeFloat(0f, 15f);
	public Ease cameraColorChangeEase = Ease.InOutQuad;
	private Tweener cameraColorChangeTweener;
	private Coroutine cameraColorChangeCoroutine;
	[Space]
	public float cameraClearFlagPropability = 0.3f;
	/// <summary>
	/// Only consulted after the cameraClearFlagPropability draw succeeds, so with the defaults
	/// Depth comes up 0.3 × 0.5 = 0.15 of the time.
	/// </summary>
	public float cameraDepthOnlyPropability = 0.5f;
	public RangeFloat cameraClearFlagChangePauseRange = new RangeFloat(5f, 15f);
	private Coroutine cameraChangeClearFlagCoroutine;

	[Header("Image Scale")]
	public bool imageScaleActive = true;
	/// <summary>
	/// Chance per cycle of easing the image back to unit scale instead of using a new drawn scale.
	/// </summary>
	public float noImageScalingPropability = 0.4f;
	public bool imageUniformScaling = false;
	/// <summary>
	/// Only used when imageUniformScaling is on; a miss leaves the scale as it is but still waits a
	/// drawn duration before the pause.
	/// </summary>
	public float imageUniformScalingPropability = 0.3f;
	public RangeVector2 imageScaleRange = new RangeVector2(-0.5f.FillVector2(), 0.5f.FillVector2());
	public RangeFloat imageScaleDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat imageScalePauseRange = new RangeFloat(0f, 20f);
	public Ease imageScaleEase = Ease.Linear;
	public RectTransform imageRectTransform;
	private Tweener imageScaleTweener;
	private Coroutine imageScaleCoroutine;

	[Header("Image UV Movement")]
	public bool imageUVMovementActive = false;
	/// <summary>
	/// Receives a copy of rawImage's uvRect after every applied UV movement or UV scale update, so
	/// both images stay aligned.
	/// </summary>
	public RawImage effectMaskRawImage;
	public RangeVector2 imageUVMovementRange = new RangeVector2(-0.5f.FillVector2(), 0.5f.FillVector2());
	public RangeFloat imageUVMovementDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat imageUVMovementPauseRange = new RangeFloat(0f, 20f);
	public Ease imageUVMovementEase = Ease.Linear;
	private Tweener imageUVMovementTweener;
	private Coroutine imageUVMovementCoroutine;

	[Header("Image UV Scale")]
	public bool imageUVScaleActive = false;
	public float imageUVScalePropability = 0.2f;
	/// <summary>
	/// Used as a minimum interval in unscaled seconds between uvRect writes, not as a rate: 0.1
	/// allows at most about ten writes per second.
	/// </summary>
	public float imageUVScaleRefreshPerSecond = 0.1f;
	public RangeVector2 imageUVScaleRange = new RangeVector2(-0.5f.FillVector2(), 0.5f.FillVector2());
	public RangeFloat imageUVScaleDurationRange = new RangeFloat(1f, 2f);
	public RangeFloat imageUVScalePauseRange = new RangeFloat(0f, 20f);
	public Ease imageUVScaleEase = Ease.Linear;
	private Tweener imageUVScaleTweener;
	private Coroutine imageUVScaleCoroutine;

	/// <summary>
	/// Checked at the top of every routine; while true, a routine exits before scheduling its next
	/// cycle, which ends that chain.
	/// </summary>
	private bool mCancelRoutines = false;
	/// <summary>
	/// Non-null only while StartEffectLoopRoutine is pending, which keeps StartEffectLoop from
	/// queuing a second start.
	/// </summary>
	private Coroutine startRoutine;
	/// <summary>
	/// False during DimOut's fade; StartEffectLoopRoutine waits on it so the effects do not restart
	/// over a fade in progress.
	/// </summary>
	private bool mStartPossible = true;

	private Coroutine dimOutRoutine;
	private Tweener dimOutTweener;
	public float dimOutTime = 2f;
	public Ease dimOutEase = Ease.InOutQuad;

	private void Awake ()
	{
		// Starts fully hidden and zeroes the fade-in chance, so until visibilityPropability is
		// raised from outside, the visibility routine only fades out or stays hidden.
		canvasGroup.alpha = 0f;
		visibilityPropability = 0f;

		StartEffectLoop ();
	}

	public void StartEffectLoop ()
	{
		// StartCoroutine cannot run on an inactive object, and a non-null startRoutine means a
		// start is already queued.
		if (startRoutine == null && gameObject.activeInHierarchy) {
			startRoutine = StartCoroutine (StartEffectLoopRoutine ());
		}
	}

	IEnumerator StartEffectLoopRoutine ()
	{
		// Polls once per frame while a dim-out fade holds mStartPossible false.
		while (!mStartPossible) {
			yield return null;
		}
		canvasGroup.alpha = 0f;

		// The visibility, camera movement, rotation and clear-flag chains always start; the others
		// depend on their Active flags.
		visibilityCoroutine = StartCoroutine (VisibilityRoutine ());
		if (colorChangeActive) {
			colorChangeCoroutine = StartCoroutine (ColorChangeRoutine ());
		}
		if (cameraOrtographicSizeChangeActive) {
			ortographicSizeChangeCoroutine = StartCoroutine (CameraOrthographicSizeChangeRoutine ());
		}
		cameraMovementCoroutine = StartCoroutine (CameraMovementRoutine ());
		cameraRotationCoroutine = StartCoroutine (CameraRotationRoutine ());
		if (cameraColorChangeActive) {
			cameraColorChangeCoroutine = StartCoroutine (CameraColorChangeRoutine ());
		}
		cameraChangeClearFlagCoroutine = StartCoroutine (CameraChangeFlagRoutine ());
		if (imageScaleActive) {
			imageScaleCoroutine = StartCoroutine (ImageScaleRoutine ());
		}
		if (imageUVMovementActive) {
			imageUVMovementCoroutine = StartCoroutine (ImageUVMovementRoutine ());
		}
		if (imageUVScaleActive) {
			imageUVScaleCoroutine = StartCoroutine (ImageUVScaleRoutine ());
		}

		// Clearing the handle lets a later StartEffectLoop call start again.
		startRoutine = null;
	}

	public void StopEffectsLoop ()
	{
		// Coroutines are stopped before tweens are killed: a kill ends WaitForCompletion, so a
		// routine still running would otherwise go on to pause and schedule another cycle.
		if (visibilityCoroutine != null) {
			StopCoroutine (visibilityCoroutine);
		}
		if (colorChangeCoroutine != null) {
			StopCoroutine (colorChangeCoroutine);
		}
		if (ortographicSizeChangeCoroutine != null) {
			StopCoroutine (ortographicSizeChangeCoroutine);
		}
		if (cameraMovementCoroutine != null) {
			StopCoroutine (cameraMovementCoroutine);
		}
		if (cameraRotationCoroutine != null) {
			StopCoroutine (cameraRotationCoroutine);
		}
		if (cameraColorChangeCoroutine != null) {
			StopCoroutine (cameraColorChangeCoroutine);
		}
		if (cameraChangeClearFlagCoroutine != null) {
			StopCoroutine (cameraChangeClearFlagCoroutine);
		}
		if (imageScaleCoroutine != null) {
			StopCoroutine (imageScaleCoroutine);
		}
		if (imageUVMovementCoroutine != null) {
			StopCoroutine (imageUVMovementCoroutine);
		}
		if (imageUVScaleCoroutine != null) {
			StopCoroutine (imageUVScaleCoroutine);
		}

		// Killed tweens leave their properties at mid-animation values; nothing here resets them.
		if (visibilityTweener != null) {
			visibilityTweener.Kill ();
		}
		visibilityTweener = null;
		if (colorChangeTweener != null) {
			colorChangeTweener.Kill ();
		}
		colorChangeTweener = null;
		if (ortographicSizeChangeTweener != null) {
			ortographicSizeChangeTweener.Kill ();
		}
		ortographicSizeChangeTweener = null;
		if (cameraMovementTweener != null) {
			cameraMovementTweener.Kill ();
		}
		cameraMovementTweener = null;
		if (cameraRotationTweener != null) {
			cameraRotationTweener.Kill ();
		}
		cameraRotationTweener = null;
		if (cameraColorChangeTweener != null) {
			cameraColorChangeTweener.Kill ();
		}
		cameraColorChangeTweener = null;
		if (imageScaleTweener != null) {
			imageScaleTweener.Kill ();
		}
		imageScaleTweener = null;
		if (imageUVMovementTweener != null) {
			imageUVMovementTweener.Kill ();
		}
		imageUVMovementTweener = null;
		if (imageUVScaleTweener != null) {
			imageUVScaleTweener.Kill ();
		}
		imageUVScaleTweener = null;
	}

	public void End ()
	{
		StopEffectsLoop ();
		// Unlike DimOut, this hides the canvas at once with no fade.
		canvasGroup.alpha = 0f;

		if (dimOutRoutine != null) {
			StopCoroutine (dimOutRoutine);
		}
		if (dimOutTweener != null) {
			dimOutTweener.Kill ();
		}
		// Re-enables starting, so a StartEffectLoopRoutine still waiting from an earlier call
		// proceeds on its next frame.
		mStartPossible = true;
	}

	public void DimOut ()
	{
		// Inactive objects cannot start the fade coroutine, so the call does nothing then and
		// mStartPossible keeps its value.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		// Blocks restarts before stopping the loops, so a StartEffectLoop call during the fade
		// waits instead of running alongside it.
		mStartPossible = false;
		StopEffectsLoop ();
		dimOutRoutine = StartCoroutine (DimOutRoutine ());
	}

	IEnumerator DimOutRoutine ()
	{
		dimOutTweener = canvasGroup.DOFade (0f, dimOutTime).SetEase (dimOutEase);
		yield return dimOutTweener.WaitForCompletion ();
		// Reached when the fade finishes; End instead sets the flag itself after stopping this
		// routine.
		mStartPossible = true;
	}

	IEnumerator VisibilityRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}
		// With a probability of 0.7, a draw of 0.4 fades in and a draw of 0.8 fades out; a
		// probability of 0, as set by Awake, never passes because the draw is never negative.
		if (visibilityPropability > UnityEngine.Random.Range (0f, 1f)) {
			effectCamera.gameObject.SetActive (true);
			canvasGroup.gameObject.SetActive (true);
			// The fade-in target is drawn from visibilityRange after its min is overwritten with
			// the probability, so that lower bound follows visibilityPropability.
			visibilityRange.min = visibilityPropability;
			visibilityTweener = canvasGroup.DOFade (visibilityRange.Random (), visibilityChangeDurationRange.Random ()).SetEase (visibilityEase);
			yield return visibilityTweener.WaitForCompletion ();
		} else {
			// Skips the tween when already hidden and goes straight to the pause.
			if (canvasGroup.alpha > 0) {
				visibilityTweener = canvasGroup.DOFade (0, visibilityChangeDurationRange.Random ()).SetEase (visibilityEase);
				yield return visibilityTweener.WaitForCompletion ();
			}
		}

		// Only an exact 0 switches the camera and canvas objects off; the fade-in branch turns
		// them back on.
		if (canvasGroup.alpha == 0) {
			canvasGroup.gameObject.SetActive (false);
			effectCamera.gameObject.SetActive (false);
		}
		yield return new WaitForSeconds (visibilityPauseRange.Random ());

		visibilityCoroutine = StartCoroutine (VisibilityRoutine ());
	}

	IEnumerator ColorChangeRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}
		if (colorize) {
			Debug.LogError ("Not implemented yet");
		} else {
			// Fades only the raw image's alpha, to a value drawn from alphaRange.
			colorChangeTweener = rawImage.DOFade (alphaRange.Random (), colorChangeDurationRange.Random ()).SetEase (colorChangeEase);
			yield return colorChangeTweener.WaitForCompletion ();
		}
		yield return new WaitForSeconds (colorChangePauseRange.Random ());

		colorChangeCoroutine = StartCoroutine (ColorChangeRoutine ());
	}

	IEnumerator CameraOrthographicSizeChangeRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// Target size and duration are drawn independently each cycle from their own ranges.
		ortographicSizeChangeTweener = effectCamera.DOOrthoSize (ortographicSizeRange.Random (), ortographicSizeChangeDurationRange.Random ()).SetEase (ortographicSizeChangeEase);
		yield return ortographicSizeChangeTweener.WaitForCompletion ();

		yield return new WaitForSeconds (ortographicSizeChangePauseRange.Random ());
		ortographicSizeChangeCoroutine = StartCoroutine (CameraOrthographicSizeChangeRoutine ());
	}

	IEnumerator CameraMovementRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// The Vector2 target becomes a Vector3 with z of 0; for example, a draw of (0.25, -0.5)
		// with effectIntensity 2 moves the camera to local (0.5, -1, 0).
		cameraMovementTweener = effectCamera.transform.DOLocalMove (cameraMovementRange.Random () * effectIntensity, cameraMovementDurationRange.Random ()).SetEase (cameraMovementEase);
		yield return cameraMovementTweener.WaitForCompletion ();

		yield return new WaitForSeconds (cameraMovementPauseRange.Random ());
		cameraMovementCoroutine = StartCoroutine (CameraMovementRoutine ());
	}

	IEnumerator CameraRotationRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// A hit turns the camera to a random Z angle scaled by effectIntensity; a miss eases it
		// back to zero. Both are absolute angles, not offsets.
		if (cameraRotationProbability > UnityEngine.Random.Range (0f, 1f)) {
			cameraRotationTweener = effectCamera.transform.DORotate (new Vector3 (0, 0, cameraRotationRange.Random () * effectIntensity), cameraRotationDurationRange.Random ()).SetEase (cameraRotationEase);
			yield return cameraRotationTweener.WaitForCompletion ();
		} else {
			cameraRotationTweener = effectCamera.transform.DORotate (new Vector3 (0, 0, 0), cameraRotationDurationRange.Random ()).SetEase (cameraRotationEase);
			yield return cameraRotationTweener.WaitForCompletion ();
		}
		yield return new WaitForSeconds (cameraRotationPauseRange.Random ());

		cameraRotationCoroutine = StartCoroutine (CameraRotationRoutine ());
	}

	IEnumerator CameraColorChangeRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}
		if (cameraColorize) {
			Color nextColor;
			// Two independent draws choose among four outcomes; with both probabilities at 0.5,
			// each outcome comes up a quarter of the time.
			if (cameraColorChangePropability > UnityEngine.Random.Range (0f, 1f)) { // colorchange
				if (cameraAlphaChangePropability > UnityEngine.Random.Range (0f, 1f)) { // colorchange + alphachange
					nextColor = CommonFunction.RandomColor ().SetAlpha (cameraAlphaRange.Random ());
				} else { // colorchange
					nextColor = CommonFunction.RandomColor ().SetAlpha (1f);
				}
			} else { // no colorchange
				if (cameraAlphaChangePropability > UnityEngine.Random.Range (0f, 1f)) { // only alphachange
					nextColor = cameraDefaultColor.SetAlpha (cameraAlphaRange.Random ());
				} else { // no colorchange
					nextColor = cameraDefaultColor;
				}
			}
			cameraColorChangeTweener = effectCamera.DOColor (nextColor, cameraColorChangeDurationRange.Random ()).SetEase (cameraColorChangeEase);
			yield return cameraColorChangeTweener.WaitForCompletion ();
		} else {
			if (cameraAlphaChangePropability > UnityEngine.Random.Range (0f, 1f)) { // only alphachange
				cameraColorChangeTweener = effectCamera.DOColor (effectCamera.backgroundColor.SetAlpha (cameraAlphaRange.Random ()), cameraColorChangeDurationRange.Random ()).SetEase (cameraColorChangeEase);
				yield return cameraColorChangeTweener.WaitForCompletion ();
			} else { // no colorchange
				cameraColorChangeTweener = effectCamera.DOColor (effectCamera.backgroundColor.SetAlpha (cameraDefaultColor.a), cameraColorChangeDurationRange.Random ()).SetEase (cameraColorChangeEase);
				yield return cameraColorChangeTweener.WaitForCompletion ();
			}
		}
		yield return new WaitForSeconds (cameraColorChangePauseRange.Random ());

		cameraColorChangeCoroutine = StartCoroutine (CameraColorChangeRoutine ());
	}

	IEnumerator CameraChangeFlagRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// No tween is involved, so StopEffectsLoop only needs to stop the coroutine. With the
		// defaults, SolidColor is chosen 70% of the time, and Depth and Nothing 15% each.
		if (cameraClearFlagPropability > UnityEngine.Random.Range (0f, 1f)) {
			if (cameraDepthOnlyPropability > UnityEngine.Random.Range (0f, 1f)) {
				effectCamera.clearFlags = CameraClearFlags.Depth;
			} else {
				effectCamera.clearFlags = CameraClearFlags.Nothing;
			}
		} else {
			effectCamera.clearFlags = CameraClearFlags.SolidColor;
		}

		yield return new WaitForSeconds (cameraClearFlagChangePauseRange.Random ());
		cameraChangeClearFlagCoroutine = StartCoroutine (CameraChangeFlagRoutine ());
	}

	IEnumerator ImageScaleRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// Vector2.one returns the image to unit x and y scale.
		if (noImageScalingPropability > UnityEngine.Random.Range (0f, 1f)) { // no scaling
			imageScaleTweener = imageRectTransform.transform.DOScale (Vector2.one, imageScaleDurationRange.Random ()).SetEase (imageScaleEase);
			yield return imageScaleTweener.WaitForCompletion ();
		} else {
			if (imageUniformScaling) {
				if (imageUniformScalingPropability > UnityEngine.Random.Range (0f, 1f)) {
					// Uses the drawn x for both axes, so the image keeps its aspect.
					imageScaleTweener = imageRectTransform.transform.DOScale (imageScaleRange.Random ().x.FillVector2 (), imageScaleDurationRange.Random ()).SetEase (imageScaleEase);
					yield return imageScaleTweener.WaitForCompletion ();
				} else {
					yield return new WaitForSeconds (imageScaleDurationRange.Random ());
				}
			} else {
				imageScaleTweener = imageRectTransform.transform.DOScale (imageScaleRange.Random (), imageScaleDurationRange.Random ()).SetEase (imageScaleEase);
				yield return imageScaleTweener.WaitForCompletion ();
			}
		}
		yield return new WaitForSeconds (imageScalePauseRange.Random ());

		imageScaleCoroutine = StartCoroutine (ImageScaleRoutine ());
	}

	IEnumerator ImageUVMovementRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		// The tween's setter only writes this local; OnUpdate then applies it to rawImage and
		// copies the rect to the mask, because uvRect is a struct property that must be reassigned
		// whole.
		Vector2 position = Vector2.zero;
		imageUVMovementTweener = DOTween.To (() => rawImage.uvRect.position, x => position = x, imageUVMovementRange.Random () * effectIntensity, imageUVMovementDurationRange.Random ()).SetEase (imageUVMovementEase).OnUpdate (() => {
			rawImage.uvRect = rawImage.uvRect.SetPosition (position);
			effectMaskRawImage.uvRect = rawImage.uvRect;
		});
		yield return imageUVMovementTweener.WaitForCompletion ();

		yield return new WaitForSeconds (imageUVMovementPauseRange.Random ());
		imageUVMovementCoroutine = StartCoroutine (ImageUVMovementRoutine ());
	}

	IEnumerator ImageUVScaleRoutine ()
	{
		if (mCancelRoutines) {
			yield break;
		}

		Vector2 scale = Vector2.one;
		// Throttling uses unscaled time, so it ignores Time.timeScale.
		float lastTime = Time.unscaledTime;
		// A hit scales toward a drawn size; a miss eases the UV size back to (1, 1).
		if (imageUVScalePropability > UnityEngine.Random.Range (0f, 1f)) {
			imageUVScaleTweener = DOTween.To (() => rawImage.uvRect.size, x => scale = x, imageUVScaleRange.Random (), imageUVScaleDurationRange.Random ()).SetEase (imageUVScaleEase).OnUpdate (() => {
				if (lastTime + imageUVScaleRefreshPerSecond <= Time.unscaledTime) {
					rawImage.uvRect = rawImage.uvRect.SetSize (scale);
					effectMaskRawImage.uvRect = rawImage.uvRect;
					lastTime = Time.unscaledTime;
				}
			});
			yield return imageUVScaleTweener.WaitForCompletion ();
		} else {
			imageUVScaleTweener = DOTween.To (() => rawImage.uvRect.size, x => scale = x, Vector2.one, imageUVScaleDurationRange.Random ()).SetEase (imageUVScaleEase).OnUpdate (() => {
				if (lastTime + imageUVScaleRefreshPerSecond <= Time.unscaledTime) {
					rawImage.uvRect = rawImage.uvRect.SetSize (scale);
					effectMaskRawImage.uvRect = rawImage.uvRect;
					lastTime = Time.unscaledTime;
				}
			});
			yield return imageUVScaleTweener.WaitForCompletion ();
		}
		// Applies the last tweened size unconditionally, because the throttle may have skipped the
		// final updates.
		rawImage.uvRect = rawImage.uvRect.SetSize (scale);
		effectMaskRawImage.uvRect = rawImage.uvRect;
		yield return new WaitForSeconds (imageUVScalePauseRange.Random ());

		imageUVScaleCoroutine = StartCoroutine (ImageUVScaleRoutine ());
	}
}

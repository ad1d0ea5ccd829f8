/*
 * Tweens this transform's local scale with DOTween between the scale captured in Awake and
 * minScale. The tweens run on direct calls to Down and Up, or on pointer down and up of a driving
 * button when one is set. One tweener field is shared, so each new tween kills the one before it.
 * With waitForCompletion set, a Down that comes while a tween is still playing is dropped, but an
 * Up is chained onto that tween's completion. A driving button that is not interactable blocks
 * both directions unless reactOnInteractableState is off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ButtonScaler : MonoBehaviour
{
	public bool uniformScaling;
	/// <summary>
	/// When repleaceZerosByActualValue is set, a zero component is replaced by the current local
	/// scale component on each Down or Up. The result is written back into minScale, so (0.9, 0.9,
	/// 0) keeps whatever z the transform had at the first tween.
	/// </summary>
	public Vector3 minScale = new Vector3(0.9F, 0.9F, 0);

	public bool repleaceZerosByActualValue = true;

	public bool waitForCompletion = true;

	public bool reactOnInteractableState = true;

	public RangeFloat movementTime = new RangeFloat(0.5F, 0.5F);

	// Optionally a button can drive the animation.
	public Button drivingButton;

	public Ease easeDown;
	public Ease easeUp;

	public UnityEngine.Events.UnityEvent onMinScaleReached;
	public UnityEngine.Events.UnityEvent onBackToNormal;

	/// <summary>
	/// The single active scale tween, replaced each time Down or Up starts a new one.
	/// </summary>
	private Tweener mTweener;
	private Vector3 normalScale;

	private void Awake ()
	{
		// Captured once, so every Up returns to the scale this object had at Awake.
		normalScale = transform.localScale;

		if (drivingButton != null) {
			RegisterEvents ();
		}
	}

	private void RegisterEvents()
	{
		// Adds a fresh EventTrigger to the button's object, so pointer down and up there call Down
		// and Up.
		EventTrigger et = drivingButton.gameObject.AddComponent<EventTrigger>();

		EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
		pointerDownEntry.eventID = EventTriggerType.PointerDown;
		pointerDownEntry.callback.AddListener( (x) => Down() );
		et.triggers.Add(pointerDownEntry);

		EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
		pointerUpEntry.eventID = EventTriggerType.PointerUp;
		pointerUpEntry.callback.AddListener( (x) => Up() );
		et.triggers.Add(pointerUpEntry);
	}

	private void OnEnable()
	{
		// Each enable starts a tween back to the normal scale.
		Up ();
	}

	private void Replace ()
	{
		if (repleaceZerosByActualValue) {
			if (minScale.x == 0)
			{
				minScale.x = transform.localScale.x;
			}

			if (minScale.y == 0)
			{
				minScale.y = transform.localScale.y;
			}

			if (minScale.z == 0)
			{
				minScale.z = transform.localScale.z;
			}
		}
	}

	public void Down ()
	{
		if (!enabled) {
			return;
		}

		if (!IsInteractable ()) {
			return;
		}

		if (waitForCompletion && mTweener != null && mTweener.IsPlaying()) {
			return;
		}

		// Stops the previous tween so two scale tweens do not run on the transform at once.
		mTweener.Kill();

		Replace();

		if (uniformScaling) {
			// With uniformScaling, only minScale.x is passed to CommonFunction.FillVector3 to
			// build the target.
			mTweener = transform.DOScale(CommonFunction.FillVector3(minScale.x), movementTime.Random()).OnComplete(() =>
				{
					onMinScaleReached.Invoke();
				});
		} else {
			mTweener = transform.DOScale(minScale, movementTime.Random()).OnComplete(() =>
				{
					onMinScaleReached.Invoke();
				});
		}

	}

	public void Up ()
	{
		if (!enabled) {
			return;
		}
		
		if (!IsInteractable ()) {
			return;
		}

		if (waitForCompletion && mTweener != null && mTweener.IsPlaying()) {
			// A release during the shrink re-runs Up when the shrink completes, so the button
			// still returns to normal size.
			mTweener.onComplete += Up;
			return;
		}

		mTweener.Kill();

		Replace();

		if (uniformScaling) {
			mTweener = transform.DOScale(CommonFunction.FillVector3(normalScale.x), movementTime.Random()).OnComplete(() =>
			{
				onBackToNormal.Invoke();
			});
		} else {
			mTweener = transform.DOScale(normalScale, movementTime.Random()).OnComplete(() =>
			{
				onBackToNormal.Invoke();
			});
		}
	}

	private bool IsInteractable()
	{
		if (drivingButton == null)
		{
			return true;
		}
		else
		{
			// With reactOnInteractableState off, the button's interactable flag is ignored.
			return !reactOnInteractableState || drivingButton.interactable;
		}
	}
}

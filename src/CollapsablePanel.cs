/*
 * Slides a RectTransform panel horizontally between anchored x 0 (expanded) and x equal to its own
 * width (collapsed), turning the toggle button 180 degrees around y to match. Start snaps to
 * startState without animation and wires the button to toggle the panel. Expand and Collapse share
 * one coroutine slot and stop the running routine before starting their own. The recorded state
 * changes only after the tween duration has passed. An expanded panel with a positive displayTime
 * collapses itself after that delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class CollapsablePanel : MonoBehaviour
{
	
	public enum State
	{
		Collapsed,
		Expanded
	}

	public Button collapseButton;

	public State startState;
	/// <summary>
	/// Seconds the panel stays open after expanding before it collapses itself; zero or less keeps
	/// it open.
	/// </summary>
	public float displayTime;
	public CanvasGroup contentCanvasGroup;

	[Header("Sounds")]
	public AudioClip expandSound;
	public AudioClip collapseSound;
	public AudioClip clickSound;

	[Header("Ease")]
	public Ease expandEase = Ease.OutCubic;
	public Ease collapseEase = Ease.OutCubic;

	public float expandDuration = 0.5F;
	public float collapseDuration = 0.5F;

	public UnityEngine.Events.UnityEvent onClickedExpand;
	public UnityEngine.Events.UnityEvent onExpandFinished;
	public UnityEngine.Events.UnityEvent onCollapseFinished;

	public State CollapseState
	{
		get
		{
			return mState;
		}
		set
		{
			if (value == State.Collapsed)
			{
				Collapse();
			}
			else
			{
				Expand();
			}
		}
	}

	/// <summary>
	/// The running expand or collapse routine; holding it lets each new call stop the previous one.
	/// </summary>
	private Coroutine mCoroutine;
	private State mState;
	private RectTransform mRectTransform;

	// Use this for initialization
	private void Start ()
	{
		mState = startState;
		mRectTransform = GetComponent<RectTransform>();

		ButtonScrollRectDrag bsrd = collapseButton.GetComponent<ButtonScrollRectDrag>();
		// A ButtonScrollRectDrag on the button takes the click instead of Button.onClick, so a tap
		// that turned into a scroll does not toggle the panel.
		if (bsrd != null) {
			bsrd.onClick.AddListener(OnButtonClicked);
		} else {
			collapseButton.onClick.AddListener(OnButtonClicked);
		}

		// Directly change to the correct state.
		if (mState == State.Collapsed)
		{
			// Collapsed means shifted by the panel's own width; for example, a 300-wide panel sits
			// at anchored x 300.
			mRectTransform.anchoredPosition = mRectTransform.anchoredPosition.SetX(mRectTransform.rect.size.x);
			collapseButton.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

			SetContentVisible(false);
		}
		else
		{
			mRectTransform.anchoredPosition = mRectTransform.anchoredPosition.SetX(0);
			collapseButton.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

			SetContentVisible(true);
		}
	}

	private void OnButtonClicked()
	{
		AudioPool.Instance.Play(clickSound, 1F, 1F);

		if (mState == State.Collapsed)
		{
			Expand();
		}
		else
		{
			Collapse();
		}
	}

	public void Expand()
	{
		Expand(null);
	}

	public void Expand(System.Action onFinished = null)
	{
		if (mCoroutine != null)
		{
			// StopCoroutine halts only the waiting routine; tweens it already started keep
			// running.
			StopCoroutine(mCoroutine);
		}

		mCoroutine = StartCoroutine(ExpandRoutine(onFinished));
	}

	public void Collapse()
	{
		Collapse(null);
	}

	public void Collapse(System.Action onFinished = null)
	{
		if (mCoroutine != null)
		{
			StopCoroutine(mCoroutine);
		}

		mCoroutine = StartCoroutine(CollapseRoutine(onFinished));
	}

	public IEnumerator ExpandRoutine(System.Action onFinished = null)
	{
		SetContentVisible(true);

		// Only a panel recorded as Collapsed animates; otherwise the callback runs at once with no
		// movement.
		if (mState == State.Collapsed)
		{
			AudioPool.Instance.Play(expandSound, 1F, 1F);

			onClickedExpand.Invoke();
			mRectTransform.DOAnchorPosX(0, expandDuration).SetEase(expandEase);
			collapseButton.transform.DORotate(Vector3.zero, expandDuration).SetEase(expandEase);

			// Wait for tween completion until calling back.
			yield return new WaitForSeconds(expandDuration);

			if (onFinished != null)
			{
				onFinished();
			}

			mState = State.Expanded;
			onExpandFinished.Invoke();

			// Wait for the display time until starting to hide the collapsable panel.
			if (displayTime > 0F)
			{
				yield return new WaitForSeconds(displayTime);
				// Runs the collapse inside this same routine, so a later Expand or Collapse stops
				// it through mCoroutine.
				yield return CollapseRoutine();
			}

		}
		else
		{
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}

	public IEnumerator CollapseRoutine(System.Action onFinished = null)
	{
		if (mState == State.Expanded)
		{
			AudioPool.Instance.Play(collapseSound, 1F, 1F);
			mRectTransform.DOAnchorPosX(mRectTransform.rect.size.x, collapseDuration).SetEase(collapseEase);
			collapseButton.transform.DORotate(new Vector3(0, 180, 0), collapseDuration).SetEase(collapseEase);

			// Wait for completion callback.
			yield return new WaitForSeconds(collapseDuration);

			// Content is hidden only after the slide-out ends, whereas expanding shows it before
			// sliding in.
			SetContentVisible(false);

			if (onFinished != null)
			{
				onFinished();
			}

			mState = State.Collapsed;
			onCollapseFinished.Invoke();
		}
		else
		{
			SetContentVisible(false);

			if (onFinished != null)
			{
				onFinished();
			}
		}
	}

	/// <summary>
	/// Changes alpha only; the group's raycast and interaction settings are left as they are.
	/// </summary>
	private void SetContentVisible(bool value)
	{
		if (contentCanvasGroup != null)
		{
			contentCanvasGroup.alpha = value ? 1F : 0F;
		}
	}
}

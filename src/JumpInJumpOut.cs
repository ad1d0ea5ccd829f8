/*
 * Shows and hides a UI element with combined shake, scale, fade and rotation tweens, tracking a
 * two-value State. Show and Hide start ShowRoutine or HideRoutine as a coroutine stored in
 * mCoroutine. Each routine kills the previous tweens, flips mState at once, starts the enabled
 * tweens, and waits the duration before firing the finished events and callback. A positive
 * displayTime makes a shown element hide itself after that many seconds.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class JumpInJumpOut : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public bool showOnEnabled;
    public bool hideBeforeShow;

    public float displayTime;

    [Header("Sound")] public AudioClip showSound;
    public AudioClip hideSound;

    public UnityEvent onShowStarted;
    public UnityEvent onShowFinished;

    public UnityEvent onHideStarted;
    public UnityEvent onHideFinished;

    private State mState = State.Invisible;
    private Coroutine mCoroutine;


    private DG.Tweening.Tween shakeTween;
    private DG.Tweening.Tween scaleTween;
    private DG.Tweening.Tween blendTween;
    private DG.Tweening.Tween rotationTween;

    public float showDuration = 0.5f;
    public float hideDuration = 0.5f;

    [Header("Blend")] public bool blendActive = true;

    public Ease showBlendEase = Ease.InOutQuad;
    public Ease hideBlendEase = Ease.InOutQuad;

    [Header("Scale")] public bool scaleActive = true;

    public Ease showScaleEase = Ease.InOutQuad;

    public Ease hideScaleEase = Ease.InOutQuad;
    /// <summary>
    /// min is the hidden scale and max the shown scale.
    /// </summary>
    public RangeFloat scaleMinMax = new RangeFloat(0, 1.0f, false);

    [Header("Shake")] public bool shakeActive = true;

    public Ease showShakeEase = Ease.InOutQuad;

    public Ease hideShakeEase = Ease.InOutQuad;

    [Header("Rotation")] public bool rotationActive = true;
    public Vector3 rotationAxis = Vector3.up;

    public Ease showRotationEase = Ease.InOutQuad;

    public Ease hideRotationEase = Ease.InOutQuad;

    public RangeFloat showMinMaxRotation = new RangeFloat(-15, 15, false);
    public RangeFloat hideMinMaxRotation = new RangeFloat(-15, 15, false);

    public State VisibilityState => mState;

    private void Awake()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        // Starts transparent and not catching clicks; scale starts at scaleMinMax.min so the first
        // show grows toward max.
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        if (scaleActive)
        {
            transform.localScale = scaleMinMax.min.FillVector3();
        }
        if (gameObject.activeInHierarchy)
        {
            mState = State.Invisible;
        }
        else
        {
            mState = State.Visible;
        }
    }

    private void OnEnable()
    {
        if (showOnEnabled)
        {
            Show();
        }
    }

    public void Show()
    {
        Show(null);
    }

    public void Hide()
    {
        Hide(null);
    }

    public void Show(Action onFinished)
    {
        // Coroutines cannot start on an inactive object, so Show is ignored there and its callback
        // never runs.
        if (!gameObject.activeInHierarchy) return;
        // Only an invisible element's routine is stopped; a visible element's running routine,
        // such as an auto-hide countdown, keeps going alongside the new one.
        if (mState == State.Invisible && mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }
        mCoroutine = StartCoroutine(ShowRoutine(onFinished));
    }

    public void Hide(Action onFinished)
    {
        // Already hidden: onHideStarted and the callback fire at once, but onHideFinished does
        // not.
        if (mState == State.Invisible)
        {
            if (onHideStarted != null)
            {
                onHideStarted.Invoke();
            }
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }
        // Any running show or pending auto-hide is stopped before hiding.
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
        }
        // On an inactive object the old routine is stopped but nothing replaces it, and onFinished
        // is not called.
        if (gameObject.activeInHierarchy)
        {
            mCoroutine = StartCoroutine(HideRoutine(onFinished));
        }
    }

    /// <summary>
    /// Killing leaves each property where it stopped, so the next tween starts from the interrupted
    /// value.
    /// </summary>
    private void KillAllTweens()
    {
        if (shakeTween != null)
        {
            shakeTween.Kill();
        }

        if (scaleTween != null)
        {
            scaleTween.Kill();
        }

        if (blendTween != null)
        {
            blendTween.Kill();
        }

        if (rotationTween != null)
        {
            rotationTween.Kill();
        }
    }

    public IEnumerator ShowRoutine(Action onFinished = null)
    {
        if (mState == State.Invisible)
        {
            AudioPoolHelper.Play(showSound, 1f, 1f);
            onShowStarted.Invoke();
            KillAllTweens();
            // State flips before the tweens and wait, so a Hide during the show sees Visible and
            // reverses it.
            mState = State.Visible;
            if (shakeActive)
            {
                shakeTween = transform.DOShakeScale(showDuration).SetEase(showShakeEase);
            }
            if (scaleActive)
            {
                scaleTween = transform.DOScale(scaleMinMax.max, showDuration).SetEase(showScaleEase);
            }
            if (blendActive)
            {
                blendTween = canvasGroup.DOFade(1, showDuration).SetEase(showBlendEase);
                // Clicks are accepted from the start of the fade-in; they are turned off again
                // only when a hide finishes.
                canvasGroup.blocksRaycasts = true;
            }
            else
            {
                canvasGroup.alpha = 1;
                canvasGroup.blocksRaycasts = true;
            }
            if (rotationActive)
            {
                // Target Euler angles are rotationAxis turned into the current orientation and
                // multiplied by showMinMaxRotation.Random(): with axis up, identity rotation and a
                // value of 10 the target is (0, 10, 0).
                Vector3 rotation = transform.rotation * rotationAxis * showMinMaxRotation.Random();
                rotationTween = transform.DORotate(rotation, showDuration).SetEase(showRotationEase);
            }
            // WaitForSeconds uses scaled time, so with timeScale at 0 this wait does not end.
            yield return new WaitForSeconds(showDuration);
            onShowFinished.Invoke();
            if (onFinished != null)
            {
                onFinished();
            }
            if (displayTime > 0)
            {
                yield return new WaitForSeconds(displayTime);
                // displayTime is read again after the wait, so setting it to 0 during display
                // cancels the auto-hide.
                if (displayTime > 0)
                {
                    yield return HideRoutine();
                }
            }
        }
        else if (hideBeforeShow)
        {
            // The nested ShowRoutine finds the state Invisible after the hide, so it plays the
            // full show.
            yield return HideRoutine();
            yield return ShowRoutine(onFinished);
        }
        else
        {
            // Already visible without hideBeforeShow: only the callback runs, with no sound,
            // events or tweens.
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    public IEnumerator HideRoutine(Action onFinished = null)
    {
        if (mState == State.Visible)
        {
            AudioPoolHelper.Play(hideSound, 1f, 1f);
            if (onHideStarted != null)
            {
                onHideStarted.Invoke();
            }
            KillAllTweens();
            // State flips before waiting, so a Show during the hide plays the show again.
            mState = State.Invisible;
            if (shakeActive)
            {
                shakeTween = transform.DOShakeScale(hideDuration).SetEase(hideShakeEase);
            }
            if (scaleActive)
            {
                scaleTween = transform.DOScale(scaleMinMax.min, hideDuration).SetEase(hideScaleEase);
            }
            if (blendActive)
            {
                blendTween = canvasGroup.DOFade(0, hideDuration).SetEase(hideBlendEase);
            }
            if (rotationActive)
            {
                Vector3 rotation = transform.rotation * rotationAxis * hideMinMaxRotation.Random();
                rotationTween = transform.DORotate(rotation, hideDuration).SetEase(hideRotationEase);
            }
            yield return new WaitForSeconds(hideDuration);
            // Forced even when blendActive is false, where the element stayed fully opaque until
            // the hide ended.
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
            if (onFinished != null)
            {
                // The callback runs before onHideFinished, the reverse of ShowRoutine's order.
                onFinished();
            }
            onHideFinished.Invoke();
        }
        else
        {
            // Already hidden: the same immediate callbacks as Hide's early return.
            if (onHideStarted != null)
            {
                onHideStarted.Invoke();
            }
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }


    public enum State
    {
        Visible,
        Invisible,
    }
}

/*
 * Shows a screenshot texture in a panel sized to the image, together with caption texts. It also
 * provides show and hide routines that tween shake, scale, fade and rotation according to the
 * per-effect toggles. ShowScreenshot and Hide pass the animation to a JumpInJumpOut component.
 * ShowRoutine and HideRoutine wait out each duration and raise onShowFinished or onHideFinished,
 * and when displayTime is above zero, the hide is chained after the display time. Awake puts the
 * object into its hidden start state, so it must run before any show.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenshotDisplayer : MonoBehaviour {
    public RawImage screeshot;
    public CanvasGroup canvasGroup;
    public Text captionText;
    public Text scoreText;
    public Text underlineText;

    public JumpInJumpOut jumpInJumpOut;

    public bool hideBeforeShow;

    public float displayTime;
    public bool showOnEnabled = true;
    public float showDuration = 0.5f;
    public float hideDuration = 0.5f;
    public bool activateDeactivate = true;

    [Header("Blend")]
    public bool blendActive = true;
    public Ease showBlendEase = Ease.InOutQuad;
    public Ease hideBlendEase = Ease.InOutQuad;

    [Header("Scale")]
    public bool scaleActive = true;
    public Ease showScaleEase = Ease.InOutQuad;
    public Ease hideScaleEase = Ease.InOutQuad;
    public RangeFloat scaleMinMax = new RangeFloat(0f, 1f);

    [Header("Shake")]
    public bool shakeActive = true;
    public Ease showShakeEase = Ease.InOutQuad;
    public Ease hideShakeEase = Ease.InOutQuad;

    [Header("Rotation")]
    public bool rotationActive = true;
    public Vector3 rotationAxis = Vector3.up;
    public Ease showRotationEase = Ease.InOutQuad;
    public Ease hideRotationEase = Ease.InOutQuad;
    public RangeFloat showMinMaxRotation = new RangeFloat(-15f, 15f);
    public RangeFloat hideMinMaxRotation = new RangeFloat(-15f, 15f);

    public UnityEvent onShowFinished;
    public UnityEvent onHideFinished;

    private RectTransform mRectTransform;
    private Coroutine mCoroutine;

    /// <summary>
    /// The hidden start state is transparent when fading is used, inactive when activateDeactivate
    /// is set, and at minimum scale when scaling is used.
    /// </summary>
    private void Awake() {
        if (this.blendActive) {
            this.canvasGroup.alpha = 0;
        }
        this.mRectTransform = GetComponent<RectTransform>();
        if (this.activateDeactivate) {
            this.gameObject.SetActive(false);
        }
        if (this.scaleActive) {
            this.transform.localScale = scaleMinMax.min.FillVector3();
        }
    }

    /// <summary>
    /// The defaults set each text to an empty string, which clears any earlier value.
    /// </summary>
    public void SetSettings(string caption = "", string score = "", string underlineText = "") {
        this.captionText.text = caption;
        this.scoreText.text = score;
        this.underlineText.text = underlineText;
    }

    public void ShowScreenshot(Texture image) {
        this.screeshot.texture = image;
        // The longer side of the current sizeDelta defines a square bound, which is passed with
        // the image size to CommonFunction.GetMaxScaledInnerBoxSize; the result becomes the new
        // size. Example: a sizeDelta of 400x300 gives a 400x400 bound.
        var maxSize = this.mRectTransform.sizeDelta.x > this.mRectTransform.sizeDelta.y ? this.mRectTransform.sizeDelta.x : this.mRectTransform.sizeDelta.y;
        var maxScale = CommonFunction.GetMaxScaledInnerBoxSize(new Vector2(image.width, image.height), maxSize.FillVector2());
        this.mRectTransform.sizeDelta = maxScale;
        // The horizontal anchored position is set to three quarters of the new width, and y is
        // kept.
        this.mRectTransform.anchoredPosition = this.mRectTransform.anchoredPosition.SetX(maxScale.x * 0.75f);
        // The panel is activated before Show, since Awake or an earlier hide may have deactivated
        // it.
        this.gameObject.SetActive(true);
        this.jumpInJumpOut.Show();
    }

    public void Hide() {
        // Hiding an inactive panel does nothing.
        if (!this.gameObject.activeInHierarchy) {
            return;
        }
        this.jumpInJumpOut.Hide();
    }

    public IEnumerator ShowRoutine() {
        if (shakeActive) {
            this.transform.DOShakeScale(showDuration, 1f, 10, 90, true).SetEase(this.showShakeEase);
        }
        if (this.scaleActive) {
            this.transform.DOScale(scaleMinMax.max, this.showDuration).SetEase(this.showScaleEase);
        }
        if (this.blendActive) {
            this.canvasGroup.DOFade(1f, this.showDuration).SetEase(this.showBlendEase);
        }
        if (rotationActive) {
            // The target Euler angles are the rotation axis rotated by the current rotation and
            // scaled by a random angle from the range. Example: with identity rotation, the up
            // axis and a drawn value of 10, the target is (0, 10, 0).
            var finalRotation = this.transform.rotation * this.rotationAxis * this.showMinMaxRotation.Random();
            this.transform.DORotate(finalRotation, this.showDuration).SetEase(this.showRotationEase);
        }
        // The tweens run on their own; this wait matches their shared duration before the event
        // fires.
        yield return new WaitForSeconds(this.showDuration);
        this.onShowFinished.Invoke();

        if (this.displayTime > 0) {
            yield return new WaitForSeconds(this.displayTime);
            yield return this.HideRoutine();
        }
    }

    public IEnumerator HideRoutine() {
        if (shakeActive) {
            this.transform.DOShakeScale(hideDuration, 1f, 10, 90, true).SetEase(this.hideShakeEase);
        }
        if (this.scaleActive) {
            this.transform.DOScale(scaleMinMax.min, this.hideDuration).SetEase(this.hideScaleEase);
        }
        if (this.blendActive) {
            this.canvasGroup.DOFade(0f, this.hideDuration).SetEase(this.hideBlendEase);
        }
        if (rotationActive) {
            var finalRotation = this.transform.rotation * this.rotationAxis * this.hideMinMaxRotation.Random();
            this.transform.DORotate(finalRotation, hideDuration).SetEase(this.hideRotationEase);
        }
        // Like the show routine, this waits out the shared hide duration instead of awaiting the
        // individual tweens.
        yield return new WaitForSeconds(this.hideDuration);

        if (this.activateDeactivate) {
            this.gameObject.SetActive(false);
        }
        this.onHideFinished.Invoke();
    }
}

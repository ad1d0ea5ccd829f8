/*
 * Modal yes/no dialog that fades a CanvasGroup in and out, plays optional sounds through the
 * shared AudioPool, and can freeze the game by setting Time.timeScale to 0 while shown. A
 * ShowDialogBox overload fills the texts, records the pause choice and starts the fade-in
 * coroutine. A button click or Escape runs the hide coroutine, then fires the matching UnityEvent,
 * then removes runtime listeners and deactivates the object. Actions passed to ShowDialogBox
 * therefore answer one question only.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogBox : MonoBehaviour
{
    public bool IsActive => mActive;

    public CanvasGroup canvasGroup;

    public float blendInOutTime = 0.2f;

    public Text dialogText;
    public Text yesButtonText;
    public Text noButtonText;

    public AudioClip buttonClickSound;
    public AudioClip dialogShowSound;
    public AudioClip dialogHideSound;

    public UnityEvent onYesButtonClicked;
    public UnityEvent onNoButtonClicked;

    private bool mActive;
    private bool mPause;

    private float normalTimeScale;

    public void ShowDialogBox(string dialogText, string yesButtonText, string noButtonText, bool pause = false,
        UnityAction onYesAction = null, UnityAction onNoAction = null)
    {
        this.yesButtonText.text = yesButtonText;
        this.noButtonText.text = noButtonText;
        this.dialogText.text = dialogText;
        if (onYesAction != null)
        {
            onYesButtonClicked.AddListener(onYesAction);
        }
        if (onNoAction != null)
        {
            onNoButtonClicked.AddListener(onNoAction);
        }
        this.mPause = pause;
        if (pause)
        {
            // Saved so the hide routine can restore whatever scale the game ran at before pausing,
            // not a fixed 1.
            normalTimeScale = Time.timeScale;
        }
        // Alpha is zeroed before activation so the box does not show at full opacity for a frame
        // before the fade starts.
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        StartCoroutine(ShowDialogBoxRoutine());
    }

    public void ShowDialogBox(string dialogText, string yesButtonText, string noButtonText, bool pause = false)
    {
        this.yesButtonText.text = yesButtonText;
        this.noButtonText.text = noButtonText;
        this.dialogText.text = dialogText;
        this.mPause = pause;
        if (pause)
        {
            normalTimeScale = Time.timeScale;
        }
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        StartCoroutine(ShowDialogBoxRoutine());
    }

    /// <summary>
    /// Reuses the texts, pause flag and listeners left from the previous call.
    /// </summary>
    public void ShowDialogBox()
    {
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        StartCoroutine(ShowDialogBoxRoutine());
    }

    public IEnumerator ShowDialogBoxRoutine()
    {
        mActive = true;
        canvasGroup.alpha = 0;
        if (dialogShowSound != null)
        {
            AudioPool.Instance.Pop(true).Play(dialogShowSound);
        }
        gameObject.SetActive(true);
        if (mPause)
        {
            Time.timeScale = 0;
        }
        // With timeScale at 0 a scaled tween would never advance, so the global default is
        // switched on just while the fade tween is created and switched back once it completes.
        DOTween.defaultTimeScaleIndependent = true;
        yield return canvasGroup.DOFade(1, blendInOutTime).WaitForCompletion();
        DOTween.defaultTimeScaleIndependent = false;
    }

    public void HideDialogBox()
    {
        StartCoroutine(HideDialogBoxRoutine());
    }

    public IEnumerator HideDialogBoxRoutine()
    {
        if (dialogHideSound != null)
        {
            AudioPool.Instance.Pop(true).Play(dialogHideSound);
        }
        DOTween.defaultTimeScaleIndependent = true;
        yield return canvasGroup.DOFade(0, blendInOutTime).WaitForCompletion();
        DOTween.defaultTimeScaleIndependent = false;
        // Only a dialog that paused restores the time scale, and only after the fade-out has
        // finished.
        if (this.mPause)
        {
            Time.timeScale = normalTimeScale;
        }
    }

    public void OnYesButtonClicked()
    {
        PlayButtonClickSound();
        StartCoroutine(OnYesButtonClickedRoutine());
    }

    public void OnNoButtonClicked()
    {
        PlayButtonClickSound();
        StartCoroutine(OnNoButtonClickedRoutine());
    }

    /// <summary>
    /// Escape counts as a No answer whenever the dialog object is active.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnNoButtonClicked();
        }
    }

    private void PlayButtonClickSound()
    {
        if (buttonClickSound != null)
        {
            AudioPool.Instance.Pop(true).Play(buttonClickSound);
        }
    }

    private IEnumerator OnYesButtonClickedRoutine()
    {
        // The fade-out and time-scale restore finish before the event fires, so handlers run with
        // the game already unpaused.
        yield return HideDialogBoxRoutine();
        onYesButtonClicked.Invoke();
        CleanUpAndDisableDialogBox();
    }

    private IEnumerator OnNoButtonClickedRoutine()
    {
        yield return HideDialogBoxRoutine();
        onNoButtonClicked.Invoke();
        CleanUpAndDisableDialogBox();
    }

    /// <summary>
    /// RemoveAllListeners drops the runtime actions added by ShowDialogBox so they cannot fire on a
    /// later answer; deactivation comes after the invoke so handlers still run.
    /// </summary>
    private void CleanUpAndDisableDialogBox()
    {
        onYesButtonClicked.RemoveAllListeners();
        onNoButtonClicked.RemoveAllListeners();
        gameObject.SetActive(false);
        mActive = false;
    }
}

/*
 * Fades a modal CanvasGroup in on ShowModal and out on a yes or no click. Once the fade completes
 * it deactivates the modal's object and fires onYes or onNo. Awake falls back to the CanvasGroup
 * on this object when none is assigned.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class InlineModalYesNo : MonoBehaviour
{
    public CanvasGroup modalScreenCanvasGroup;

    /// <summary>
    /// Seconds for both the fade-in and the fade-out.
    /// </summary>
    public float animationTime = 0.1f;

    public Ease showHideEase;

    public UnityEvent onYes;
    public UnityEvent onNo;

    private void Awake()
    {
        if (modalScreenCanvasGroup == null)
        {
            modalScreenCanvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public void OnClickedYES()
    {
        StartCoroutine(OnClickedYESRoutine());
    }

    public IEnumerator OnClickedYESRoutine()
    {
        yield return modalScreenCanvasGroup.DOFade(0, animationTime).SetEase(showHideEase).WaitForCompletion();
        modalScreenCanvasGroup.gameObject.SetActive(false);
        // The event fires only after the fade has completed and the modal object is inactive.
        onYes.Invoke();
    }

    public void OnClickedNO()
    {
        StartCoroutine(OnClickedNORoutine());
    }

    public IEnumerator OnClickedNORoutine()
    {
        yield return modalScreenCanvasGroup.DOFade(0, animationTime).SetEase(showHideEase).WaitForCompletion();
        modalScreenCanvasGroup.gameObject.SetActive(false);
        onNo.Invoke();
    }

    public void ShowModal()
    {
        if (modalScreenCanvasGroup == null)
        {
            gameObject.SetActive(true);
        }
        else
        {
            modalScreenCanvasGroup.gameObject.SetActive(true);
        }
        // Alpha is reset to 0 so every show fades from fully transparent, even if an earlier fade
        // left it partly visible.
        modalScreenCanvasGroup.alpha = 0;
        modalScreenCanvasGroup.DOFade(1, animationTime).SetEase(showHideEase);
    }

}

/*
 * Makes a brick fall away and fade out once. Dissolve starts a single coroutine that gives the
 * object a Rigidbody2D with reduced gravity, shakes its rotation and scale, fades the sprite over
 * BrickManager's resizeDuration, and destroys the GameObject when the fade completes. Awake must
 * run first, because it caches the SpriteRenderer that the fade uses.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class MainBrick : MonoBehaviour {
    Coroutine mDissolveCoroutine;
    SpriteRenderer mSpriteRenderer;
    
    public SpriteRenderer SpriteRenderer { get { return this.mSpriteRenderer; } }
    
    public float dissolveGravityScale = 0.5f;
    public Ease dissolveEase = Ease.OutCubic;
    
    
    public virtual void Awake() {
        this.mSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Dissolve() {
        // Unity's overloaded == reports a destroyed component as null, so a call that arrives
        // after destruction does nothing.
        if (this == null) {
            return;
        }
        // The stored coroutine is never cleared, so repeated calls start at most one dissolve.
        if (this.mDissolveCoroutine == null) {
            this.mDissolveCoroutine = StartCoroutine(DissolveRoutine());
        }
    }

    private IEnumerator DissolveRoutine() {
        var rigidBody = GetComponent<Rigidbody2D>();
        if (rigidBody == null) {
            rigidBody = this.gameObject.AddComponent<Rigidbody2D>();
        }
        rigidBody.gravityScale = this.dissolveGravityScale;

        this.transform.DOShakeRotation(BrickManager.Instance.resizeDuration, 2f, 1, 90f, true).SetEase(this.dissolveEase);
        this.transform.DOShakeScale(BrickManager.Instance.resizeDuration, 1f, 10, 90f, true).SetEase(this.dissolveEase);
        yield return this.mSpriteRenderer.DOFade(0f, BrickManager.Instance.resizeDuration).SetEase(this.dissolveEase)
            .OnComplete(() => {
                // The object may already have been destroyed by other code by the time the fade
                // ends.
                if (this != null) {
                    Destroy(this.gameObject);
                }
            })
            .WaitForCompletion();
    }
}

/*
 * Adds ground and custom-color flags to MainBrick, caches the object's PoolObject in Awake, and
 * plays a pop-in animation on request.
 */
using UnityEngine;
using DG.Tweening;

public class Brick : MainBrick {

	public bool groundBrick;
	public bool customColorBrick;

	private PoolObject mPoolObject;
	public PoolObject PoolObject { get { return mPoolObject; } }

	public override void Awake ()
	{
		base.Awake ();

		mPoolObject = GetComponent<PoolObject> ();
	}

	public void Show (UnityEngine.Events.UnityAction onFinished = null)
	{
		// Takes the current local scale as the target, collapses to zero, then bounces x and y
		// back over 0.5 seconds while fading in; onFinished runs when the fade completes.
		SpriteRenderer.color = SpriteRenderer.color.SetAlpha (0f);
		var targetScaleX = gameObject.transform.localScale.x;
		var targetScaleY = gameObject.transform.localScale.y;
		gameObject.transform.localScale = new Vector3 (0f, 0f, 1f);
		gameObject.transform.DOScaleX (targetScaleX, 0.5f).SetEase (Ease.OutBounce);
		gameObject.transform.DOScaleY (targetScaleY, 0.5f).SetEase (Ease.OutBounce);
		SpriteRenderer.DOFade (1f, 0.5f).SetEase (Ease.OutBounce).OnComplete (()=>{
			if(onFinished != null){
				onFinished();
			}
		});
	}
}

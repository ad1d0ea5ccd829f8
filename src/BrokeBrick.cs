/*
 * Subclass of MainBrick whose Awake override only runs the base Awake.
 */
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public class BrokeBrick : MainBrick
{
	public override void Awake ()
	{
		base.Awake();
	}
}

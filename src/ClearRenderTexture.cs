/*
 * Discards the target texture contents of its camera after that camera renders; the camera
 * defaults to one on this object.
 */
using UnityEngine;

public class ClearRenderTexture : MonoBehaviour
{
	public Camera camera;

	public void Toggle (bool active)
	{
		gameObject.SetActive (active);
	}

	private void Awake ()
	{
		if (camera == null)
		{
			camera = GetComponent<Camera>();
		}
	}

	private void OnPostRender ()
	{
		camera.targetTexture.DiscardContents();
	}
}

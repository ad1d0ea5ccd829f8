/*
 * Sets the background color of the Game instance's camera, or of the main camera when there is no
 * Game instance. This happens at Awake, through SetColor, and on every editor Update outside play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraColor : MonoBehaviour
{
	public Color color;

	public void SetColor ()
	{
		Awake ();
	}

	void Awake()
	{
		if (Game.Instance != null) {
			Game.Instance.GameCamera.backgroundColor = color;
		} else {
			Camera.main.backgroundColor = color;
		}
	}

	void Update() {

		if (!Application.isPlaying) {
			Awake ();
		}

	}

}

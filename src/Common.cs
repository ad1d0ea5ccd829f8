/*
 * A serializable pairing of an Animator with a state name, and an Android helper that shows a
 * short toast through Unity's Java interop.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AnimationProperties {
	public UnityEngine.Animator animator;
	public string stateName;

	public AnimationProperties(UnityEngine.Animator animator, string stateName) {
		this.animator = animator;
		this.stateName = stateName;
	}
}

public static class Android
{
	/// <summary>
	/// Does nothing on other platforms. It gets the current activity and application context and
	/// builds the Java string on the calling thread. Toast creation and display are then posted to
	/// the activity's UI thread with LENGTH_SHORT.
	/// </summary>
	public static void ShowToast(string text)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
			AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", text);
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
			{
				AndroidJavaObject toastObject = toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, toast.GetStatic<int>("LENGTH_SHORT"));
				
				toastObject.Call("show");
			}));
		}
	}
}

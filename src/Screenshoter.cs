/*
 * Captures the main camera into a Texture2D by rendering it into a temporary RenderTexture and
 * reading the pixels back, with an alpha channel when transparency is set on the static instance.
 * Pressing screenshotKey saves a timestamped PNG to a Screenshots folder beside the data folder
 * and destroys the texture; actionKey invokes a configurable event. Screenshot reads kInstance, so
 * an instance must have run Awake before any static capture.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class Screenshoter : MonoBehaviour {
    public KeyCode screenshotKey = KeyCode.S;
    public KeyCode actionKey = KeyCode.A;

    public UnityEvent action;

    public bool transparency;

    public static Screenshoter kInstance;

    public Screenshoter Instance { get { return kInstance; } }

    private void Awake() {
        kInstance = this;
	}

    void Update() {
        if (Input.GetKeyDown(screenshotKey)) {
            // The timestamp has one-second resolution, so two presses within the same second write
            // to the same file name.
            string path = Application.dataPath + "/../Screenshots/Screenshot_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
            // Creates the Screenshots directory when it is missing; an existing directory is left
            // alone.
            new FileInfo(path).Directory.Create();
            // The texture is only needed for encoding, so it is destroyed right after it has been
            // saved.
            Destroy(Screenshoter.SaveScreenshotToFile(path));
        }
        if (Input.GetKeyDown(actionKey)) {
            this.action.Invoke();
        }
    }

    /// <summary>
    /// The caller owns the returned texture and is responsible for destroying it.
    /// </summary>
    public static Texture2D TakeScreenShot() {
        return Screenshoter.Screenshot();
    }

    static Texture2D Screenshot() {
        var resWidth = Camera.main.pixelWidth;
        var resHeight = Camera.main.pixelHeight;
        Camera camera = Camera.main;
        RenderTexture renderTexture = new RenderTexture(resWidth, resHeight, 32);
        // Setting targetTexture makes Render draw into the RenderTexture instead of the screen;
        // the 32 is the depth buffer bit count.
        camera.targetTexture = renderTexture;
        Texture2D screenShot;
        if (Screenshoter.kInstance.transparency) {
            screenShot = new Texture2D(resWidth, resHeight, TextureFormat.ARGB32, false);
        } else {
            screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
        }
        camera.Render();
        // ReadPixels copies from the active RenderTexture, so that texture has to be made active
        // first.
        RenderTexture.active = renderTexture;
        screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
        // Apply uploads the pixels that were read to the GPU copy of the texture.
        screenShot.Apply();
        // Restores the camera and the active render target before the temporary texture is freed.
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTexture);
        return screenShot;
    }

    public static Texture2D SaveScreenshotToFile(string fileName) {
        var screenshot = Screenshoter.Screenshot();
        byte[] bytes = screenshot.EncodeToPNG();
        File.WriteAllBytes(fileName, bytes);
        return screenshot;
    }

	void LateUpdate() {
	}

    void OnPostRender() {
    }
}

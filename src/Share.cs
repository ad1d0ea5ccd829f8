/*
 * Shares the screenshot currently shown by BrickManager's ScreenshotDisplayer. It writes the
 * texture as a PNG to persistent storage under imageFileName, hands the file and the given text to
 * a native share sheet, and logs the share to Fabric Answers and Unity Analytics with session
 * time, game time and current score.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System.IO;
using Fabric.Answers;

public class Share : MonoBehaviour {
    public string imageFileName = "image";
    public string defaultTitle = string.Empty;
    public string defaultText = string.Empty;
    public string defaultSubject = string.Empty;
    
	public void ShareImage(string text) {
        this.SharePictureWithText(text);
    }

    public void SharePictureWithText(string text) {
        var filePath = System.IO.Path.Combine(Application.persistentDataPath, this.imageFileName);
        // Any earlier image is removed first, so the share picks up the freshly written file.
        if (File.Exists(filePath)) {
            File.Delete(filePath);
        }
        // The cast requires the displayed texture to be a Texture2D, because EncodeToPNG is
        // defined on Texture2D.
        this.SaveImage((Texture2D)BrickManager.Instance.screenshotDisplayer.screeshot.texture, filePath);
        var shareObject = new NativeShare();
        shareObject.AddFile(filePath, null);
        shareObject.SetText(text);
        shareObject.SetTitle("Stack Classic");
        shareObject.SetSubject("Proove of Success");
        shareObject.Share();
        string shareMediaType = "AndroidShare";
        string contentName = "GameSucessScreenshot";
        string contentType = "image";
        // Both analytics calls send the same three values; Time.time is the number of seconds
        // since startup.
        Answers.LogShare(
            shareMediaType,
            contentName,
            contentType,
            null,
            new Dictionary<string, object> {
                { "sessionTime", Time.time },
                { "gameTime", Game.Instance.GameTime },
                { "current", BrickManager.Instance.Score },
            }
        );
        Analytics.CustomEvent("ShareScreenshot", new Dictionary<string, object> {
            { "sessionTime", Time.time },
            { "gameTime", Game.Instance.GameTime },
            { "current", BrickManager.Instance.Score },
        });
    }

    private void SaveImage(Texture2D screenshot, string path) {
        File.WriteAllBytes(path, screenshot.EncodeToPNG());
    }
}

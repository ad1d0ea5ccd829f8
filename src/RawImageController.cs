/*
 * Crops a RawImage's UV rect horizontally so the texture keeps its aspect ratio inside the rect's
 * shape. It refreshes once after each enable and, when UpdateInRealtime is set, every frame.
 * ExecuteInEditMode makes it run in the editor as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RawImageController : MonoBehaviour {
    public RawImage rawImage;
    public bool RefreshOnEnabled = true;
    public bool UpdateInRealtime;

    private RectTransform rectTransform;
    private bool refreshedOnEnable = true;

    private void Awake() {
        if (this.rawImage == null) {
            this.rawImage = GetComponent<RawImage>();
        }
        this.rectTransform = GetComponent<RectTransform>();
    }

    void OnEnable() {
        // Marking the image as not yet refreshed defers the refresh to the next LateUpdate that
        // finds a texture.
        this.refreshedOnEnable = !RefreshOnEnabled;
    }
    
    private void LateUpdate() {
        if (rawImage.texture == null) return;
        if (!this.refreshedOnEnable) {
            this.Refresh();
            this.refreshedOnEnable = true;
        }
        if (UpdateInRealtime) {
            this.Refresh();
        }
    }

    public void Refresh() {
        // Example: a 200x100 texture with a UV height of 1 gives a heightUV of 0.5. In a 300x300
        // rect, the UV width becomes 1 * 0.5 = 0.5, showing half the texture's width.
        float aspectRatio = (float)rawImage.texture.width / rawImage.texture.height;
        float heightUV = rawImage.uvRect.size.y / aspectRatio;
        Rect uvRect = rawImage.uvRect;
        uvRect.size = new Vector2(rectTransform.rect.width / rectTransform.rect.height * heightUV, uvRect.height);
        rawImage.uvRect = uvRect;
    }
}

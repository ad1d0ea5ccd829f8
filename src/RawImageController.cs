using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RawImageController : MonoBehaviour {
    public RawImage rawImage;
    public bool RefreshOnEnabled = true;
    public bool UpdateInRealtime;

    private RectTransform rectTransform;
    private bool refreshedOnEnbale = true;

    private void Awake() {
        if (this.rawImage == null) {
            this.rawImage = GetComponent<RawImage>();
        }
        this.rectTransform = GetComponent<RectTransform>();
    }

    void OnEnable() {
        this.refreshedOnEnbale = !RefreshOnEnabled;
    }
    
    private void LateUpdate() {
        if (rawImage.texture == null) return;
        if (!this.refreshedOnEnbale) {
            this.Refresh();
            this.refreshedOnEnbale = true;
        }
        if (UpdateInRealtime) {
            this.Refresh();
        }
    }

    public void Refresh() {
        float width = (float)rawImage.texture.width / (float)rawImage.texture.height;
        float heightUV = rawImage.uvRect.size.y / width;
        Rect wtf = rawImage.uvRect;
        wtf.size = new Vector2(rectTransform.rect.width / rectTransform.rect.height * heightUV, wtf.height);
        rawImage.uvRect = wtf;
    }
}

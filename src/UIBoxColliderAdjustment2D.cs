/*
 * Sizes a sibling BoxCollider2D to its RectTransform's rect every frame and offsets it so the
 * collider stays centred on the rect whatever the pivot.
 */
using UnityEngine;


public class UIBoxColliderAdjustment2D : MonoBehaviour {
    RectTransform mRectTransform;
    BoxCollider2D mBoxCollider2D;

    void Awake() {
        if(mRectTransform == null) {
            mRectTransform = GetComponent<RectTransform>();
        }
        if(mBoxCollider2D == null) {
            mBoxCollider2D = GetComponent<BoxCollider2D>();
        }
    }


    void Start() {
        Resize();
    }

    public void Resize() {
        // Fetches any missing component, so Resize also works when called before Awake has run.
        Awake();
        mBoxCollider2D.size = mRectTransform.rect.size;
        // Example: pivot (0, 0) and size 100×50 give an offset of (50, 25), which moves the
        // collider to the rect's centre.
        mBoxCollider2D.offset = new Vector2( -(mRectTransform.pivot.x - 0.5f) * mRectTransform.rect.size.x, -(mRectTransform.pivot.y - 0.5f) * mRectTransform.rect.size.y);
    }

    void Update() {
        Resize();
    }
}

// Stand-in for the Unity UI: canvases and canvas groups, graphics that keep their colour, text and
// texture (nothing is drawn), buttons reacting to clicks, and a scroll rect that moves its
// content by the drag delta (no inertia, no elasticity).
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        private float mScaleFactor = 1;

        public float scaleFactor { get { return mScaleFactor; } set { mScaleFactor = Mathf.Max(0.01f, value); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color mColor = Color.white;
        private Coroutine mCrossFade;

        public virtual Color color { get { return mColor; } set { mColor = value; } }

        // Moves color to the target (only its colour and/or alpha part) at once or over duration.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            Color from = color;
            Color to = useRGB ? targetColor : new Color(from.r, from.g, from.b, targetColor.a);
            if (!useAlpha) to.a = from.a;
            if (mCrossFade != null) StopCoroutine(mCrossFade);
            mCrossFade = null;
            // Here the fade writes the color property itself, while Unity's cross-fade tints the
            // CanvasRenderer and leaves color unchanged. Code that reads color during or after a
            // fade therefore sees different values here than in Unity.
            if (duration <= 0 || !gameObject.activeInHierarchy) color = to;
            else mCrossFade = StartCoroutine(CrossFade(from, to, duration, ignoreTimeScale));
        }

        private IEnumerator CrossFade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float elapsed = 0; elapsed < duration;)
            {
                yield return null;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                color = Color.Lerp(from, to, elapsed / duration);
            }
            mCrossFade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string mText = "";

        public virtual string text { get { return mText; } set { mText = value ?? ""; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        protected bool Clickable(PointerEventData eventData)
        {
            // Only this component's own interactable flag and active state are checked. In Unity,
            // a parent CanvasGroup that turns interaction off also stops the button, which cannot
            // happen in this stub.
            return eventData.button == PointerEventData.InputButton.Left && IsActive() && interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return mOnClick; } set { mOnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable(eventData)) mOnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        private bool mDragging;

        public RectTransform content { get; set; }

        private void Move(Vector2 delta)
        {
            if (content != null) content.anchoredPosition += delta;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            mDragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!mDragging || !IsActive()) return;
            Move(eventData.delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            mDragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (IsActive()) Move(new Vector2(data.scrollDelta.x, -data.scrollDelta.y));
        }
    }
}

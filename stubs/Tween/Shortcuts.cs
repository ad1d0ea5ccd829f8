// Stand-in for the DOTween tweening library: the DO... shortcut methods on engine components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(UnityEngine.Object o, float s, float end, float d, Action<float> set)
        {
            // Start values in these shortcuts are read when the method is called. DOTween reads
            // them when the tween first starts playing, so a value changed in between becomes the
            // start value there but is ignored here.
            return TweenUpdater.Add(o, d, p => set(s * (1f - p) + end * p));
        }

        static Tweener V3(UnityEngine.Object o, Vector3 s, Vector3 end, float d, Action<Vector3> set)
        {
            return TweenUpdater.Add(o, d, p => set(s * (1f - p) + end * p));
        }

        static Tweener Fade(UnityEngine.Object o, Func<Color> get, Action<Color> set, float end, float d)
        {
            return F(o, get().a, end, d, a =>
            {
                Color c = get();
                c.a = a;
                set(c);
            });
        }

        static float Wrap(float a)
        {
            return a - 360f * (float)Math.Floor((a + 180f) / 360f);
        }

        // Random jitter through waypoints of decreasing strength; the offset is exactly zero at start and end.
        static Tweener Shake(Transform t, float d, float strength, int vibrato, bool fadeOut, Action<Vector3> set)
        {
            // The randomness argument of both shake shortcuts never reaches this method and has no
            // effect. In DOTween it sets how much the shake direction may vary, and 0 shakes along
            // a single direction.
            int n = Math.Max(2, (int)(vibrato * d) + 1);
            Vector3[] pts = new Vector3[n + 1];
            pts[0] = Vector3.zero;
            pts[n] = Vector3.zero;
            System.Random r = TweenUpdater.kRandom;
            for (int i = 1; i < n; i++)
            {
                float k = strength * (fadeOut ? 1f - (float)i / n : 1f);
                pts[i] = new Vector3((float)(r.NextDouble() * 2 - 1) * k, (float)(r.NextDouble() * 2 - 1) * k, (float)(r.NextDouble() * 2 - 1) * k);
            }
            return TweenUpdater.Add(t, d, p =>
            {
                float f = Math.Max(0f, Math.Min(1f, p)) * n;
                int i = Math.Min((int)f, n - 1);
                float w = f - i;
                set(pts[i] * (1f - w) + pts[i + 1] * w);
            });
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, t.localScale, endValue, duration, v => t.localScale = v);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return F(t, t.localScale.x, endValue, duration, x =>
            {
                Vector3 v = t.localScale;
                v.x = x;
                t.localScale = v;
            });
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return F(t, t.localScale.y, endValue, duration, y =>
            {
                Vector3 v = t.localScale;
                v.y = y;
                t.localScale = v;
            });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, t.localPosition, endValue, duration, v => t.localPosition = v);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return F(t, t.localPosition.x, endValue, duration, x =>
            {
                Vector3 v = t.localPosition;
                v.x = x;
                t.localPosition = v;
            });
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return F(t, t.position.y, endValue, duration, y =>
            {
                Vector3 v = t.position;
                v.y = y;
                t.position = v;
            });
        }

        // Fast mode: each euler angle takes the short way (at most 180 degrees).
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 s = t.eulerAngles;
            Vector3 delta = new Vector3(Wrap(endValue.x - s.x), Wrap(endValue.y - s.y), Wrap(endValue.z - s.z));
            return V3(t, s, s + delta, duration, v => t.rotation = Quaternion.Euler(v));
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 s = t.localScale;
            return Shake(t, duration, strength, vibrato, fadeOut, v => t.localScale = s + v);
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion s = t.localRotation;
            return Shake(t, duration, strength, vibrato, fadeOut, v => t.localRotation = s * Quaternion.Euler(v));
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
        {
            Vector2 s = t.anchoredPosition;
            return TweenUpdater.Add(t, duration, p => t.anchoredPosition = s * (1f - p) + endValue * p);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration)
        {
            return F(t, t.anchoredPosition.x, endValue, duration, x =>
            {
                Vector2 v = t.anchoredPosition;
                v.x = x;
                t.anchoredPosition = v;
            });
        }

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration)
        {
            return F(c, c.orthographicSize, endValue, duration, v => c.orthographicSize = v);
        }

        public static Tweener DOColor(this Camera c, Color endValue, float duration)
        {
            Color s = c.backgroundColor;
            return TweenUpdater.Add(c, duration, p => c.backgroundColor = s * (1f - p) + endValue * p);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return F(g, g.alpha, endValue, duration, a => g.alpha = a);
        }

        public static Tweener DOFade(this AudioSource a, float endValue, float duration)
        {
            return F(a, a.volume, endValue, duration, v => a.volume = v);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return Fade(r, () => r.color, c => r.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return Fade(g, () => g.color, c => g.color = c, endValue, duration);
        }
    }
}

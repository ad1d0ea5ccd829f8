// Stand-in for the DOTween tweening library: tweens, eases, callbacks, waiting and the per-frame updater.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Values as in the library, so stored numbers keep their meaning.
    public enum Ease
    {
        Linear = 1,
        OutQuad = 6,
        InOutQuad = 7,
        OutCubic = 9,
        OutBounce = 30
    }

    public abstract class Tween
    {
        internal Action<float> mApply;
        internal UnityEngine.Object mTarget;
        internal float mDuration;
        internal float mElapsed;
        internal bool mUnscaled;
        internal bool mActive = true;
        internal Ease mEase;
        public TweenCallback onComplete;
        internal TweenCallback mOnUpdate;

        internal Tween()
        {
        }

        internal bool TargetDestroyed
        {
            get { return (object)mTarget != null && mTarget == null; }
        }

        internal void Advance(float dt)
        {
            if (TargetDestroyed)
            {
                mActive = false;
                return;
            }
            mElapsed += dt;
            GoTo(mDuration <= 0f ? 1f : Math.Min(1f, mElapsed / mDuration));
        }

        // Sets the value at progress p (0..1); at 1 the tween completes: OnComplete runs after the final value is set.
        internal void GoTo(float p)
        {
            mApply(p >= 1f ? 1f : Evaluate(mEase, p));
            if (mOnUpdate != null)
            {
                mOnUpdate();
            }
            if (p >= 1f && mActive)
            {
                mActive = false;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: // no ease set (0) and OutQuad: the library's default ease
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    internal static class TweenUpdater
    {
        static readonly List<Tween> kTweens = new List<Tween>();
        /// <summary>
        /// Shakes draw from this generator with a fixed seed, so after each Reset they repeat the
        /// same offsets. DOTween takes its shake offsets from Unity's shared random generator.
        /// </summary>
        internal static System.Random kRandom = new System.Random(0);

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            Tweener t = new Tweener();
            t.mTarget = target;
            t.mDuration = duration;
            t.mApply = apply;
            t.mUnscaled = DOTween.defaultTimeScaleIndependent;
            kTweens.Add(t);
            return t;
        }

        internal static void Tick()
        {
            foreach (Tween t in kTweens.ToArray())
            {
                if (!t.mActive)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.mUnscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.mActive = false;
                    Debug.LogException(e);
                }
            }
            kTweens.RemoveAll(t => !t.mActive);
        }

        internal static void Reset()
        {
            kTweens.Clear();
            kRandom = new System.Random(0);
            DOTween.defaultTimeScaleIndependent = false;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            if (target == null) return n;
            foreach (Tween t in kTweens.ToArray())
            {
                if (t.mActive && (t == target || (object)t.mTarget == target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            // The getter runs once, at this call, whereas DOTween calls it when the tween starts
            // on its first update.
            Vector2 s = getter();
            return TweenUpdater.Add(null, duration, p => setter(s * (1f - p) + endValue * p));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenUpdater.KillTarget(targetOrId, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.mEase = ease;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.mOnUpdate = action;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.mActive)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
            }
            t.mActive = false;
        }

        public static void Complete(this Tween t)
        {
            if (t == null || !t.mActive)
            {
                return;
            }
            if (t.TargetDestroyed)
            {
                t.mActive = false;
                return;
            }
            t.GoTo(1f);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.mActive;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return t == null ? null : new TweenWait(t);
        }

        sealed class TweenWait : CustomYieldInstruction
        {
            readonly Tween mTween;

            public TweenWait(Tween t)
            {
                mTween = t;
            }

            public override bool keepWaiting
            {
                get { return mTween.mActive; }
            }
        }
    }
}

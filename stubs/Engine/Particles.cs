// Stand-in for part of the Unity engine: particle systems, with no simulation and no drawing. Emit counts
// particles, each living startLifetime.constantMax seconds of game time; the modules write through to their
// system, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private MinMaxGradient mStartColor = new MinMaxGradient(Color.white);
        private MinMaxCurve mStartLifetime = 5f;
        private float mRadius = 1f;
        // The death times of the living particles.
        private List<float> mDeaths = new List<float>();

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public int particleCount
        {
            get
            {
                mDeaths.RemoveAll(death => death <= Time.time);
                return mDeaths.Count;
            }
        }

        // Not a Unity API: all the particles emitted so far, for checks.
        public int emittedCount { get; private set; }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) mDeaths.Add(Time.time + mStartLifetime.constantMax);
            emittedCount += Math.Max(count, 0);
        }

        public struct MainModule
        {
            private readonly ParticleSystem mSystem;

            internal MainModule(ParticleSystem system) { mSystem = system; }

            public MinMaxGradient startColor { get { return mSystem.mStartColor; } set { mSystem.mStartColor = value; } }
            public MinMaxCurve startLifetime { get { return mSystem.mStartLifetime; } set { mSystem.mStartLifetime = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem mSystem;

            internal ShapeModule(ParticleSystem system) { mSystem = system; }

            public float radius { get { return mSystem.mRadius; } set { mSystem.mRadius = value; } }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMax = constant; }

            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}

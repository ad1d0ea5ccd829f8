// Stand-in for the audio part of the Unity engine: clips of a given length and sources that play them
// silently, their position following the unscaled game time (times the pitch), and mixer groups.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int mSamples, mFrequency;

        private AudioClip() { }

        public int samples { get { return mSamples; } }
        public int frequency { get { return mFrequency; } }
        public float length { get { return mFrequency > 0 ? (float)mSamples / mFrequency : 0; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, mSamples = lengthSamples, mFrequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip mClip;
        private bool mPlaying, mSought;
        // The position (seconds) at the unscaled time mSince; while playing it runs on from there.
        private float mPosition, mSince, mPitch = 1, mVolume = 1;

        public AudioClip clip { get { return mClip; } set { if (value != mClip) Stop(); mClip = value; } }
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp01(value); } }
        public float pitch { get { return mPitch; } set { Refresh(); mPitch = value; } }
        public bool isPlaying { get { Refresh(); return mPlaying; } }

        public float time
        {
            get { Refresh(); return mPosition; }
            set { Refresh(); mPosition = Mathf.Clamp(value, 0, mClip != null ? mClip.length : 0); mSought = true; }
        }

        public int timeSamples
        {
            get { return mClip != null ? Mathf.Min((int)(time * mClip.frequency), mClip.samples) : 0; }
            set { time = mClip != null && mClip.frequency > 0 ? (float)value / mClip.frequency : 0; }
        }

        // Brings the position up to the present: a clip that has played to its end stops (back at 0)
        // unless it loops, and a source that is not active and enabled has stopped.
        private void Refresh()
        {
            float now = Time.unscaledTime;
            if (mPlaying)
            {
                if (!isActiveAndEnabled || mClip == null)
                {
                    Stop();
                    return;
                }
                float length = mClip.length;
                mPosition += (now - mSince) * mPitch;
                if (loop && length > 0) mPosition = Mathf.Repeat(mPosition, length);
                else if (mPosition >= length || mPosition < 0) Stop();
            }
            mSince = now;
        }

        public void Play()
        {
            Refresh();
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (mClip == null) return;
            if (mPlaying && !mSought) mPosition = 0;
            mPlaying = true;
            mSought = false;
        }

        public void Stop()
        {
            mPlaying = mSought = false;
            mPosition = 0;
            mSince = Time.unscaledTime;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

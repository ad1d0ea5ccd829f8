/*
 * Plays looping background music from a list of AudioSetting entries on sources borrowed from the
 * AudioPool, and cross-fades between tracks. The first StartPlay creates mCurrentAudioPoolObject,
 * the current track. FadeChangeTrack starts a new silent source and fades it up while the old one
 * fades down, then stops the old one and returns it with Pop. Sources still fading out are kept in
 * mActiveAudioPoolObjects so StopPlaying can kill their tweens and release them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class InGameMusicController : MonoBehaviour
{
    public List<AudioSetting> audioSettings = new List<AudioSetting>();
    public AudioMixerGroup audioMixerGroup;
    public bool playOnEnabled;
    public float blendTime = 1f;

    /// <summary>
    /// Current track; reused by every StartPlay and replaced by FadeChangeTrack.
    /// </summary>
    private AudioPoolObject mCurrentAudioPoolObject;
    /// <summary>
    /// Old tracks whose fade-out has not yet completed.
    /// </summary>
    private List<AudioPoolObject> mActiveAudioPoolObjects = new List<AudioPoolObject>();

    public void StartPlay(AudioSetting audioSetting = null)
    {
        if (mCurrentAudioPoolObject == null)
        {
            mCurrentAudioPoolObject = GenerateNewAudioPoolObject();
        }
        // audioSetting is dereferenced without a check, so callers must pass one.
        mCurrentAudioPoolObject.audioSource.clip = audioSetting.audioClip;
        if (mCurrentAudioPoolObject.audioSource.clip != null)
        {
            mCurrentAudioPoolObject.Play(audioSetting.GetRandomStartPosition());
        }
    }

    public void StartPlay(AudioClip audioClip = null)
    {
        if (mCurrentAudioPoolObject == null)
        {
            mCurrentAudioPoolObject = GenerateNewAudioPoolObject();
        }
        // A random setting is picked even when a clip is given, and the start offset comes from
        // that random setting, not from audioClip.
        var audioSetting = GetRandomAudioSettings();
        if (audioClip == null)
        {
            mCurrentAudioPoolObject.audioSource.clip = audioSetting.audioClip;
        }
        else
        {
            mCurrentAudioPoolObject.audioSource.clip = audioClip;    
        }
        if (mCurrentAudioPoolObject.audioSource.clip != null)
        {
            mCurrentAudioPoolObject.Play(audioSetting.GetRandomStartPosition());
        }
    }

    public void StartPlay()
    {
        if (mCurrentAudioPoolObject == null)
        {
            mCurrentAudioPoolObject = GenerateNewAudioPoolObject();
        }
        var audioSetting = GetRandomAudioSettings();
        mCurrentAudioPoolObject.audioSource.clip = audioSetting.audioClip;
        if (mCurrentAudioPoolObject.audioSource.clip != null)
        {
            mCurrentAudioPoolObject.Play(audioSetting.GetRandomStartPosition());
        }
    }
    
    private AudioPoolObject GenerateNewAudioPoolObject()
    {
        var audioPoolObject = AudioPool.Instance.Pop(true);
        // Music must outlive a single clip: the source loops and is not popped automatically when
        // playback ends, only through an explicit Pop.
        audioPoolObject.popWhenFinished = false;
        audioPoolObject.audioSource.loop = true;
        audioPoolObject.audioSource.outputAudioMixerGroup = audioMixerGroup;
        return audioPoolObject;
    }

    public AudioSetting GetRandomAudioSettings()
    {
        // Random.Range(0, 0) returns 0, so an empty list throws ArgumentOutOfRangeException here;
        // audioSettings must hold at least one entry.
        return audioSettings[UnityEngine.Random.Range(0, audioSettings.Count)];
    }

    public void JumpToRandomStartPosition(AudioSource audioSource, AudioSetting audioSettings)
    {
        audioSource.time = audioSettings.GetRandomStartPosition();
    }

    public void FadeChangeTrack(AudioSetting audioSetting = null, bool randomStart = true)
    {
        // Does nothing unless the current track is playing; StartPlay must have run first, because
        // mCurrentAudioPoolObject is read without a null check.
        if (!mCurrentAudioPoolObject.audioSource.isPlaying)
        {
            return;
        }
        AudioSetting randomAudioSettings = GetRandomAudioSettings();
        AudioClip playAudioClip = null;
        if (audioSetting != null)
        {
            playAudioClip = audioSetting.audioClip;
        }
        // Falls back to the random setting's clip when no setting is given or its clip is null.
        if (playAudioClip == null)
        {
            playAudioClip = randomAudioSettings.audioClip;
        }
        var newAudioPoolObject = GenerateNewAudioPoolObject();
        newAudioPoolObject.audioSource.clip = playAudioClip;
        if (randomStart)
        {
            // The offset comes from the same setting that supplied the clip, so it matches that
            // clip's length.
            JumpToRandomStartPosition(newAudioPoolObject.audioSource, audioSetting != null && audioSetting.audioClip != null ? audioSetting : randomAudioSettings);
        }
        else
        {
            newAudioPoolObject.audioSource.time = 0;
        }
        // Starts silent and rises to 1 over blendTime while the old track falls to 0 over the same
        // time.
        newAudioPoolObject.audioSource.volume = 0;
        // Passes the time just set so the chosen offset is kept.
        newAudioPoolObject.Play(newAudioPoolObject.audioSource.time);
        AudioPoolObject oldAudioPoolObject = mCurrentAudioPoolObject;
        mActiveAudioPoolObjects.Add(mCurrentAudioPoolObject);
        // The closure uses oldAudioPoolObject, not the field, because the field is reassigned
        // below before the fade completes.
        mCurrentAudioPoolObject.audioSource.DOFade(0, blendTime).OnComplete(() =>
            {
                mActiveAudioPoolObjects.Remove(oldAudioPoolObject);
                oldAudioPoolObject.audioSource.Stop();
                oldAudioPoolObject.Pop();
            }
        );
        newAudioPoolObject.audioSource.DOFade(1, blendTime);
        mCurrentAudioPoolObject = newAudioPoolObject;
    }

    /// <summary>
    /// Stops the current source without releasing it, so a later StartPlay reuses it.
    /// </summary>
    public void StopPlaying()
    {
        mCurrentAudioPoolObject.audioSource.Stop();
        for (int i = 0; i < mActiveAudioPoolObjects.Count; i++)
        {
            // Killing the fade first keeps its OnComplete from running, so each fading source is
            // stopped and popped only once here.
            DOTween.Kill(mActiveAudioPoolObjects[i].audioSource);
            mActiveAudioPoolObjects[i].audioSource.Stop();
            mActiveAudioPoolObjects[i].Pop();
        }
        mActiveAudioPoolObjects.Clear();
    }

    private void OnEnable()
    {
        // Each time the object is enabled a random setting is played.
        if (playOnEnabled)
        {
            StartPlay();
        }
    }
}

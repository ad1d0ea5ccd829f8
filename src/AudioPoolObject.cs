/*
 * Wraps one pooled AudioSource: Play starts a clip, and if popWhenFinished is set, a coroutine
 * polls until playback stops. Pop then stops the source and pushes the object back to its
 * AudioPool, or destroys the object if it has no pool. The pool fills in the pool field and the
 * ID.
 */
using UnityEngine;
using System.Collections;

public class AudioPoolObject : MonoBehaviour
{
    private int id;
    [HideInInspector]
    public AudioPool pool;

    [Header("Audio")]
    public AudioSource audioSource;
    private int mID;
    private bool mBackToPool;
    public bool popWhenFinished = true;
    public bool playOnEnabled;

    public int ID { get { return mID; } }

    public void Play(float time = 0f)
    {
        Play(null, time);
    }

    public void Play(AudioClip audioClip, float time = 0f)
    {
        if (audioSource == null) return;

        // A null clip means the clip already on the source is replayed; with none there, nothing
        // plays and no wait starts.
        if (audioClip == null)
        {
            if (audioSource.clip == null) return;
        }
        else
            audioSource.clip = audioClip;

        if (audioSource.clip != null)
        {
            // The start offset is used only when it is non-negative and shorter than the clip.
            // Otherwise the source keeps whatever playback time it already had.
            if (time >= 0) if (audioSource.clip.length > time) audioSource.time = time;
            audioSource.Play();

            if (popWhenFinished)
            {
                StartCoroutine(WaitForAudioToFinish());
            }
        }
    }

    IEnumerator WaitForAudioToFinish()
    {
        // The polling interval comes from AudioPool.Instance rather than the pool field, so this
        // loop needs a pool instance to exist.
        while (audioSource.isPlaying && audioSource.time <= audioSource.timeSamples)
        {
            // Clearing popWhenFinished during playback ends the wait, and the object is not
            // returned.
            if (!popWhenFinished) break;
            yield return new WaitForSeconds(AudioPool.Instance.waitSoundRefreshRate);
        }

        if (popWhenFinished) Pop();
    }

    public void SetBackToPoolFlag()
    {
        mBackToPool = true;
    }

    public void SetID(int id)
    {
        mID = id;
    }

    private void Awake()
    {
        // Falls back to an AudioSource on the same GameObject when none is assigned.
        if (audioSource == null) audioSource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        if (playOnEnabled)
        {
            Play(0);
        }
    }

    public void Pop()
    {
        if (pool != null)
        {
            if (audioSource != null) audioSource.Stop();
            pool.Push(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public AudioPoolObject UnregisterFromActivePool()
    {
        if (pool != null)
        {
            pool.UnregisterFromActivePool(this);
        }

        return this;
    }

    public AudioPoolObject RegisterInActivePool()
    {
        if (pool != null)
        {
            pool.RegisterInActivePool(this);
        }

        return this;
    }
}

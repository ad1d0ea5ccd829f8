/*
 * Keeps a reusable set of AudioPoolObject children for one-shot sounds, reached through the static
 * Instance that Awake assigns. Inactive objects wait on a stack, and Pop moves one into the active
 * list, creating a new one if the stack is empty. Pop then gives it the next ID and can start a
 * clip on it. Push deactivates an object, resets its audio settings from the pool and prefab, and
 * stacks it again; AudioPoolObject.Pop calls it when a sound ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Events;
using System.Collections;

public static class AudioPoolHelper
{
    public static void Play(this AudioClip audioClip, float volume = 1f, float pitch = 1f)
    {
        // Does nothing if the clip is null or no pool has run Awake yet.
        if (audioClip == null) return;
        if (AudioPool.Instance != null)
        {
            AudioPool.Instance.Play(audioClip, volume, pitch);
        }
    }
}

public class AudioPool : MonoBehaviour 
{
    /// <summary>
    /// The last pool to run Awake takes this slot, and it stays null before any pool has woken.
    /// </summary>
    private static AudioPool kInstance;
   	public AudioPoolObject prefab;
	public int preloadingInstanceCount;
    public bool clearActiveOnDisable;
    public bool activeOnStart;

    [Header("OnReturningBack Settings")]
    public bool loopAudio;
    public bool popOnFinished = true;
    public AudioMixerGroup defaultAudioMixerGroup;
    public float waitSoundRefreshRate = 0.1f;

    public static AudioPool Instance { get { return kInstance; } }

    private UnityEvent mOnInitialized = new UnityEvent();
    /// <summary>
    /// Inactive, ready objects live here, and objects that have been handed out live in
    /// activeObjects; CountAll is the sum of the two.
    /// </summary>
    private Stack<AudioPoolObject> items = new Stack<AudioPoolObject>();
    private List<AudioPoolObject> activeObjects = new List<AudioPoolObject>();
    private int mIDCounter;

    public List<AudioPoolObject> ActiveObjects { get { return activeObjects; } }
    public int CountInactive
    {
        get { return items.Count; }
    }

    public int CountAll
    {
        get { return items.Count + activeObjects.Count; }
    }

    private void Awake()
    {
        kInstance = this;

        // This first pass also finds inactive children: it links every child to this pool and
        // stacks the inactive ones. The second pass leaves out includeInactive, so it only sees
        // active children and lists them as active.
        foreach (AudioPoolObject go in GetComponentsInChildren<AudioPoolObject>(true))
        {
            go.pool = this;
            if (!go.gameObject.activeInHierarchy) items.Push(go);
        }

        foreach (AudioPoolObject item in GetComponentsInChildren<AudioPoolObject>())
        {
            activeObjects.Add(item);
        }

        // For example, 2 inactive children with preloadingInstanceCount 5 leads to 3 new
        // instances.
        if (CountInactive < preloadingInstanceCount)
        {
            EnlargeInstanceCountTo(preloadingInstanceCount);
        }

        // Activates every stacked object at start with no clip, so all of them end up in the
        // active list.
        if (activeOnStart)
        {
            while (CountInactive > 0) Pop(true);
        }

        mOnInitialized.Invoke();
    }

    private void OnDisable()
    {
        //또한 풀오브젝트에 있는 스크립트가 비활성화 될 때, SetActive()가 작동해 오류가 출력될 수 있습니다.
        //따라서, 이 풀을 사용하시고 해당 오류를 해제하고 싶으시다면 이 코드의
        if (!gameObject.activeSelf) return;
        if (clearActiveOnDisable)
        {
            PushBackAllActive();
        }
    }

    public void Play(AudioClip audioClip, float volume = 1f, float pitch = 1f)
    {
        if (audioClip != null)
        {
            Pop(null, true, audioClip, volume, pitch);
        }
    }

    public AudioPoolObject Pop(bool setActive = true)
    {
        return Pop(null, setActive, null);
    }

    public AudioPoolObject Pop(GameObject parent, bool setActive = true, AudioClip audioClip = null, float volume = 1f, float pitch = 1f)
    {
        if (items.Count == 0)
        {
            // When the stack is empty, it grows by exactly one instance, so a burst of plays grows
            // the pool one object per call.
            EnlargeInstanceCountTo(items.Count + 1);
        }

        AudioPoolObject instance = items.Pop();
        activeObjects.Add(instance);

        // IDs count up from 0 across all pops and are not reused.
        instance.SetID(mIDCounter);
        mIDCounter++;
        
        if (parent != null) instance.transform.SetParent(parent.transform);
        instance.gameObject.SetActive(setActive);
        // Volume and pitch are applied even when no clip is played.
        instance.audioSource.volume = volume;
        instance.audioSource.pitch = pitch;
        if (setActive && audioClip != null)
        {
            // popWhenFinished is forced on so the one-shot returns itself when it ends; Push later
            // restores the prefab's value.
            instance.popWhenFinished = true;
            instance.Play(audioClip, 0);
        }

       return instance;
    }

	public void Push(AudioPoolObject poolObject)
	{
        poolObject.gameObject.SetActive(false);
        activeObjects.Remove(poolObject);
        // These resets undo anything a caller changed, so the next Pop starts from the pool's loop
        // setting and the prefab's popWhenFinished and mixer group.
        poolObject.audioSource.loop = loopAudio;
        poolObject.popWhenFinished = prefab.popWhenFinished;
        if (poolObject.audioSource != null && prefab.audioSource != null) poolObject.audioSource.outputAudioMixerGroup = prefab.audioSource.outputAudioMixerGroup;

        items.Push(poolObject);
    }

    public void PushBackAllActive()
    {
        if (ActiveObjects.Count > 0)
        {
            // The loop runs backward because Push removes each entry from the same list.
            for (int i = ActiveObjects.Count - 1; i >= 0; i--)
            {
                Push(ActiveObjects[i]);
            }
        }
    }

    /// <summary>
    /// Unlike EnlargeInstanceCountTo, this adds exactly instanceCount objects no matter how many
    /// are stacked, and it does not copy the pool's layer.
    /// </summary>
    public void CreateInstances(int instanceCount)
    {
        for (int i = 0; i < instanceCount; i++)
        {
            AudioPoolObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
            instance.pool = this;
            items.Push(instance);
            instance.gameObject.SetActive(false);
        }
    }

    public void EnlargeInstanceCountTo(int instanceCount)
    {
        // Adds instances only up to the target inactive count, so a target of 5 with 7 stacked
        // adds none.
        if (instanceCount > CountInactive)
        {
            while (CountInactive < instanceCount)
            {
                AudioPoolObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
                instance.gameObject.layer = gameObject.layer;
                instance.pool = this;
                items.Push(instance);
                instance.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the bookkeeping list changes here; the object's active state and the stack are left
    /// untouched.
    /// </summary>
    public void UnregisterFromActivePool(AudioPoolObject poolObject)
    {
        activeObjects.Remove(poolObject); 
    }

    public void RegisterInActivePool(AudioPoolObject poolObject)
    {
        activeObjects.Add(poolObject);
    }
}

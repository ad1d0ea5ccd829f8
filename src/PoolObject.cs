/*
 * A pooled game object that resets its state on each enable. Its features are a lifetime timer
 * that fires lifetimeEndEvent and then returns it, a gravity flag that turns on after a delay, and
 * restoring the local poses of child rigidbodies taken in Awake. It can also merge child meshes
 * into one mesh on this object, either every frame or at intervals, and play audio and return
 * itself when the sound ends. Pop hands it back to its PoolMaster, or destroys it if there is
 * none.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class PoolObject : MonoBehaviour
{
    private int id;
    [HideInInspector]
    public PoolMaster pool;  
    [HideInInspector]
    public Rigidbody RigidBody;        
    [HideInInspector]
    public Rigidbody[] RigidBodies;
    [HideInInspector]
    public MeshFilter[] MeshFilters;
    [HideInInspector]
    public MeshRenderer[] MeshRenderer;

    /// <summary>
    /// When set, every enable starts a timer of lifetime seconds that fires lifetimeEndEvent and
    /// then calls Pop.
    /// </summary>
    public bool setLifetimeOnStart; 
    public float lifetime;
    public UnityEvent lifetimeEndEvent;
    public bool affectByGravityDelay;
    public float affectByGravityAfter = 2f;

    public bool groupToOneMesh;
    public bool combineOnUpdate = true;
    public float combineInterval = 0.05f;

    public GameObject combineThis;

    public bool multipleRigidbodies;
    private int mID;
    private bool mAffectByGravity;

    public MeshRenderer MeshRendererCombined { get { return mCombinedMeshRenderer; } }
    private MeshRenderer mCombinedMeshRenderer;
    private MeshFilter mCombinedMeshFilter;

    public int ID { get { return mID; } }

    [Header("Audio")]
    public AudioSource audioSource;
    private bool mBackToPool;
    public bool popWhenFinished = true;
    public float waitSoundRefreshRate = 0.1f;

    /// <summary>
    /// Unlike AudioPoolObject, this always replaces the clip, and it polls at its own
    /// waitSoundRefreshRate instead of the pool's.
    /// </summary>
    public void Play(AudioClip audioClip)
    {
        if (audioSource == null) return;

        audioSource.clip = audioClip;
        audioSource.Play();

        if (popWhenFinished)
        {
            StartCoroutine(WaitForAudioToFinish());
        }
    }

    IEnumerator WaitForAudioToFinish()
    {
        while (audioSource.isPlaying && audioSource.time <= audioSource.timeSamples)
        {
            if (!popWhenFinished) break;
            yield return new WaitForSeconds(waitSoundRefreshRate);
        }

        if (popWhenFinished) Pop();
    }

    /// <summary>
    /// Filled in Awake in the same order as RigidBodies, so index i holds the starting local pose
    /// of RigidBodies[i].
    /// </summary>
    List<Vector3> rigidbodyPositions = new List<Vector3>();
    List<Quaternion> rigidbodyRotations = new List<Quaternion>();

    protected virtual void Awake()
    {
        if (combineThis == null)
        {
            combineThis = gameObject;
        }

        RigidBody = GetComponent<Rigidbody>();
        if (multipleRigidbodies) RigidBodies = combineThis.GetComponentsInChildren<Rigidbody>();

        if (groupToOneMesh)
        {
            MeshFilters = combineThis.GetComponentsInChildren<MeshFilter>();
            MeshRenderer = combineThis.GetComponentsInChildren<MeshRenderer>();

            if (MeshRenderer.Length > 1)
            {
                // Every renderer after the first is disabled, so those meshes show only through
                // the combined mesh.
                for (int i = 1; i < MeshRenderer.Length; i++)
                {
                    MeshRenderer[i].enabled = false;
                }
            }

            // An existing MeshFilter and MeshRenderer on this object are reused, and one is added
            // only when it is missing.
            if (mCombinedMeshFilter == null)
            {
                mCombinedMeshFilter = GetComponent<MeshFilter>();
                if (mCombinedMeshFilter == null) mCombinedMeshFilter = gameObject.AddComponent<MeshFilter>();
            }

            if (mCombinedMeshRenderer == null)
            {
                mCombinedMeshRenderer = GetComponent<MeshRenderer>();
                if (mCombinedMeshRenderer == null) mCombinedMeshRenderer = gameObject.AddComponent<MeshRenderer>();
            }
        }

        for (int i = 0; i < RigidBodies.Length; i++)
        {
            rigidbodyPositions.Add(RigidBodies[i].transform.localPosition);
            rigidbodyRotations.Add(RigidBodies[i].transform.localRotation);
        }
    }

    public void SetBackToPoolFlag()
    {
        mBackToPool = true;
    }

    public void SetID(int id)
    {
        mID = id;
    }

    public bool AffectByGravity()
    {
        return mAffectByGravity;
    }

    private void Update()
    {
        if (groupToOneMesh && combineOnUpdate)
        {
            CombineMeshes();
        }
    }

    void CombineMeshes()
    {
        CommonFunction.CombineSingleMaterialMeshes(mCombinedMeshFilter, MeshFilters, false, false, false);
        mCombinedMeshRenderer.receiveShadows = false;
        mCombinedMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mCombinedMeshFilter.transform.position = Vector3.zero;
    }

    void OnEnable()
    {
        // Index 0 is skipped, so that body keeps whatever pose it had; the rest return to the
        // poses recorded in Awake.
        if (multipleRigidbodies && RigidBodies.Length > 1)
        {
            for (int i = 1; i < RigidBodies.Length; i++)
            {
                RigidBodies[i].transform.localPosition = rigidbodyPositions[i];
                RigidBodies[i].transform.localRotation = rigidbodyRotations[i];
            }
        }

        // The iterator is created now, but its body runs only when LifeTimeRoutine yields it. For
        // example, with lifetime 3 the event fires about 3 seconds after enable, and Pop follows
        // one frame later.
        if (setLifetimeOnStart) SetLifeTime(lifetime, lifeTimeEndEventInvoke());

        if (affectByGravityDelay)
        {
            mAffectByGravity = false;

            // The gravity flag stays false after each enable, and the lambda given with
            // affectByGravityAfter sets it to true.
            StartCoroutine(CommonFunction.Execute(() =>
            {
                mAffectByGravity = true;
            }, affectByGravityAfter, true));
        }
        else
        {
            mAffectByGravity = true;
        }

        if (!combineOnUpdate && groupToOneMesh)
        {
            // Coroutines stop when the GameObject is deactivated, so this interval loop starts
            // again on each enable rather than stacking up.
            StartCoroutine(CommonFunction.ExecuteLoop(
                () => { CombineMeshes(); }
                , combineInterval));
        }
    }

    IEnumerator lifeTimeEndEventInvoke()
    {
        if (lifetimeEndEvent != null)
        {
            lifetimeEndEvent.Invoke();
        }

        yield return null;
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

    public PoolObject UnregisterFromActivePool()
    {
        if (pool != null)
        {
            pool.UnregisterFromActivePool(this);
        }

        return this;
    }

    public PoolObject RegisterInActivePool()
    {
        if (pool != null)
        {
            pool.RegisterInActivePool(this);
        }

        return this;
    }

    public void SetLifeTime(float lifetime, IEnumerator action = null)
    {
        // Each call starts its own timer, and each timer ends in Pop.
        StartCoroutine(LifeTimeRoutine(lifetime, action));
    }

    IEnumerator LifeTimeRoutine(float lifetime, IEnumerator action)
    {
        yield return new WaitForSeconds(lifetime);
        // The nested iterator runs to completion before Pop. When action is null, yielding it
        // waits one frame.
        yield return action;
        Pop();
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of PoolObjects copied from instancingObject: Pop hands out an inactive one (a new copy
/// under this pool when none is left), Push deactivates it and keeps it for the next Pop.
/// </summary>
public class PoolMaster : MonoBehaviour
{
    public GameObject instancingObject;

    private Stack<PoolObject> mItems = new Stack<PoolObject>();
    private List<PoolObject> mActiveObjects = new List<PoolObject>();

    private void Awake()
    {
        foreach (PoolObject item in GetComponentsInChildren<PoolObject>(true))
        {
            if (item.gameObject == instancingObject) continue;
            item.pool = this;
            if (item.gameObject.activeSelf) mActiveObjects.Add(item);
            else mItems.Push(item);
        }
    }

    public PoolObject Pop(bool setActive = true)
    {
        PoolObject instance = null;
        // Items destroyed while in the pool compare equal to null and are dropped.
        while (instance == null && mItems.Count > 0) instance = mItems.Pop();
        if (instance == null)
        {
            GameObject copy = (GameObject)Instantiate(instancingObject, Vector3.zero, Quaternion.identity, transform);
            copy.layer = gameObject.layer;
            instance = copy.GetComponent<PoolObject>();
        }

        instance.pool = this;
        RegisterInActivePool(instance);
        instance.gameObject.SetActive(setActive);
        return instance;
    }

    public void Push(PoolObject poolObject)
    {
        poolObject.gameObject.SetActive(false);
        UnregisterFromActivePool(poolObject);
        if (!mItems.Contains(poolObject)) mItems.Push(poolObject);
    }

    public void UnregisterFromActivePool(PoolObject poolObject)
    {
        mActiveObjects.Remove(poolObject);
    }

    public void RegisterInActivePool(PoolObject poolObject)
    {
        if (!mActiveObjects.Contains(poolObject)) mActiveObjects.Add(poolObject);
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of PoolObjects copied from instancingObject: Pop hands out a kept one (a new copy under
/// this pool when none is left), Push deactivates it and keeps it for the next Pop.
/// </summary>
public class PoolMaster : MonoBehaviour
{
    public GameObject instancingObject;

    private Stack<PoolObject> mItems = new Stack<PoolObject>();
    private List<PoolObject> mActiveObjects = new List<PoolObject>();

    public PoolObject Pop(bool setActive = true)
    {
        if (mItems.Count == 0)
        {
            GameObject copy = Instantiate(instancingObject, Vector3.zero, Quaternion.identity, transform);
            mItems.Push(copy.GetComponent<PoolObject>());
        }

        PoolObject instance = mItems.Pop();
        instance.pool = this;
        RegisterInActivePool(instance);
        instance.gameObject.SetActive(setActive);
        return instance;
    }

    public void Push(PoolObject poolObject)
    {
        poolObject.gameObject.SetActive(false);
        UnregisterFromActivePool(poolObject);
        mItems.Push(poolObject);
    }

    public void UnregisterFromActivePool(PoolObject poolObject)
    {
        mActiveObjects.Remove(poolObject);
    }

    public void RegisterInActivePool(PoolObject poolObject)
    {
        mActiveObjects.Add(poolObject);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh world of the engine stand-in, writing to a folder of its own.
public abstract class WorldTest : IDisposable
{
    protected readonly string mFolder = Path.Combine(Path.GetTempPath(), "brick-tests", Guid.NewGuid().ToString("N"));

    protected WorldTest()
    {
        EngineHost.Reset(mFolder);
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
    }

    // A component as a scene holds it: its fields are set before its object wakes up.
    protected static T Make<T>(Action<T> setup = null, params Type[] components) where T : Component
    {
        GameObject gameObject = new GameObject(typeof(T).Name, components);
        gameObject.SetActive(false);
        T component = gameObject.AddComponent<T>();
        setup?.Invoke(component);
        gameObject.SetActive(true);
        return component;
    }
}

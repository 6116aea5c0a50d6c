// Shared helper of the tests: a fresh stand-in world for each test, and objects built the way a scene holds
// them (build under an inactive parent, set the serialized fields, then activate).
using System;
using System.IO;
using StandIn;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Clear();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>A new object, under parent when one is given.</summary>
    protected static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields from name, value pairs.</summary>
    protected static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Host.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    protected static AudioClip Clip(float seconds, int frequency = 1000)
    {
        return AudioClip.Create("clip", (int)(seconds * frequency), 1, frequency, false);
    }
}

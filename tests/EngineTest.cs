using NUnit.Framework;
using UnityEngine;

/// <summary>Each test starts from a fresh engine and ends with no script having thrown.</summary>
public abstract class EngineTest
{
    [SetUp]
    public void ResetEngine() => Engine.Reset();

    [TearDown]
    public void NoScriptErrors() => Assert.That(Engine.Errors, Is.Empty);

    /// <summary>A new object with one component, made as a scene builder would make it.</summary>
    protected static T Make<T>(string name = null, GameObject parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }
}

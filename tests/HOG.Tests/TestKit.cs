// Shared by the tests: a fresh game for each test, the serialized private fields that the editor would set on scene objects, and clearing built scenes away.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Messaging;

public static class TestKit
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Drops every object and the game's static hubs (signal listeners, loaded bundles) that outlive
    /// EngineLoop.Reset, which removes objects without their OnDestroy.
    /// </summary>
    public static void Reset()
    {
        AssetBundleManager.Dispose();
        foreach (var hub in new[] { "signals", "hashListeners" })
        {
            ((IDictionary)typeof(Signals).GetField(hub, Any).GetValue(null)).Clear();
        }
        EngineLoop.Reset();
    }

    /// <summary>Sets a field declared on the object's class or one of its bases, as the inspector would.</summary>
    public static T Set<T>(this T target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
        return target;
    }

    public static TValue Get<TValue>(this object target, string field)
    {
        return (TValue)Field(target.GetType(), field).GetValue(target);
    }

    static FieldInfo Field(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }
}

/// <summary>A test that builds a scene: its objects are destroyed afterwards, so their OnDestroy takes their signal listeners
/// away (EngineLoop.Reset drops objects without callbacks, and a listener left behind would answer the next test's signals).</summary>
public abstract class SceneTest : IDisposable
{
    public void Dispose()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>()) UnityEngine.Object.Destroy(t.gameObject);
        UnityEngine.EngineLoop.Frame(1f / 60f);
    }
}

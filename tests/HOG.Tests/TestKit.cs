// Shared by the tests: reaching the serialized private fields that the editor would set on scene objects, and starting the game as the host does.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Scenes;

public static class TestKit
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>EngineLoop.Reset destroys every object without OnDestroy: the signal listeners they added go with them.</summary>
    [ModuleInitializer]
    internal static void ClearSignalsOnReset()
    {
        EngineLoop.OnReset += () =>
        {
            foreach (var hub in new[] { "signals", "hashListeners" }) ((IDictionary)typeof(Signals).GetField(hub, Any).GetValue(null)).Clear();
        };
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

    /// <summary>
    /// Starts the game from the host's Init scene on a copy of the stand-in CDN that also holds the test's own bundle (its
    /// assets added to the manifest) and its changes to the configs bundle; waits for the Metagame scene.
    /// </summary>
    public static void Boot(string bundle = null, Action<JsonNode> configs = null)
    {
        EngineLoop.Reset();
        AssetBundleManager.Dispose();
        string root = Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N")), cdn = Path.Combine(root, "cdn");
        string android = Directory.CreateDirectory(Path.Combine(cdn, "Android")).FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(InitScene.Root, "stubs", "cdn", "Android"))) File.Copy(file, Path.Combine(android, Path.GetFileName(file)));
        if (configs != null) Edit(Path.Combine(android, "configs"), configs);
        if (bundle != null)
        {
            File.WriteAllText(Path.Combine(android, "test"), bundle);
            Edit(Path.Combine(android, "uber_manifest"), manifest =>
            {
                var fields = manifest["assets"]["UberRemoteManifest"]["fields"];
                foreach (var asset in JsonNode.Parse(bundle)["assets"].AsObject().Select(a => a.Key))
                {
                    fields["assetName"].AsArray().Add(asset);
                    fields["assetBundle"].AsArray().Add("test");
                }
                fields["manifests"].AsArray().Add(new JsonObject { ["fullName"] = "test", ["name"] = "test", ["hash"] = "00000000000000000000000000000001" });
            });
        }
        InitScene.Build(root);
        var config = HOGBootstrap.Instance.GameConfig;
        var where = config.Get<CDN>("cdn");
        where.aws.root = cdn.TrimStart('/');
        config.Set("cdn", where);
        if (!EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000)) throw new TimeoutException("The game did not reach the Metagame scene.");
    }

    static void Edit(string path, Action<JsonNode> edit)
    {
        var json = JsonNode.Parse(File.ReadAllText(path));
        edit(json);
        File.WriteAllText(path, json.ToJsonString());
    }

    /// <summary>A screen as its prefab holds it: each serialized reference to one of the game's components or to a UI
    /// element filled with a child of its own, registered with the UI as the UI loader does.</summary>
    public static T Ui<T>(string name) where T : Component
    {
        var screen = (T)Build(typeof(T), name, null);
        UIManager.Instance.RegisterScreen(name, (IUIScreenController)screen, screen.transform);
        return screen;
    }

    static Component Build(Type type, string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform)) { layer = 5 };
        go.SetActive(false);
        if (name.Contains("emplate") || name.EndsWith("Prefab"))
        {
            // A template, or a prefab asset, is copied by the screen and never runs itself.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            prefabs.transform.SetParent(parent, false);
            parent = prefabs.transform;
        }
        go.transform.SetParent(parent, false);
        var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
        if (component is Selectable selectable) selectable.targetGraphic = go.AddComponent<Image>();
        var game = typeof(UIManager).Assembly;
        for (var t = type; type.Assembly == game && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) != null) continue;
                // An engine base class (a layout group) as the editor's concrete one; the game's own abstract parts (transitions) stay out.
                var fieldType = f.FieldType.IsAbstract ? f.FieldType.Assembly.GetTypes().FirstOrDefault(c => !c.IsAbstract && f.FieldType.IsAssignableFrom(c) && c.Assembly != game) : f.FieldType;
                if (fieldType == null) continue;
                if (typeof(Component).IsAssignableFrom(fieldType)) f.SetValue(component, Build(fieldType, f.Name, go.transform));
                else if (f.FieldType == typeof(GameObject)) f.SetValue(component, Build(typeof(Transform), f.Name, go.transform).gameObject);
                else if (f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute)) && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
        }
        go.SetActive(parent != null);
        return component;
    }
}

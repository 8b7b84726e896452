// Shared by the tests: reaching the serialized private fields that the editor would set on scene objects, and starting the game as the host does.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Scenes;

public static class TestKit
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly string Root = FindRoot(AppContext.BaseDirectory);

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

    static string FindRoot(string dir)
    {
        return File.Exists(Path.Combine(dir, "HOG.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
    }

    /// <summary>
    /// Starts the game from the host's Init scene, with no game server, on a copy of the stand-in CDN that also holds the
    /// test's own bundle (its assets added to the manifest) and its changes to the configs bundle; waits for the Metagame scene.
    /// </summary>
    public static void Boot(string bundle = null, Action<JsonNode> configs = null)
    {
        EngineLoop.Reset();
        AssetBundleManager.Dispose();
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N"))).FullName;
        Application.streamingAssetsPath = Path.Combine(Root, "host", "StreamingAssets");
        string cdn = Path.Combine(Application.persistentDataPath, "cdn"), android = Directory.CreateDirectory(Path.Combine(cdn, "Android")).FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "stubs", "cdn", "Android"))) File.Copy(file, Path.Combine(android, Path.GetFileName(file)));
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
        Screen.SetResolution(1280, 720, true);
        SceneManager.LoadScene("Init");
        string init = Path.Combine(Application.persistentDataPath, "Init");
        File.WriteAllText(init, File.ReadAllText(Path.Combine(Root, "host", "Init.json")).Replace("$CDN", cdn.TrimStart('/')).Replace("1808", "909"));
        var load = AssetBundle.LoadFromFileAsync(init);
        EngineLoop.Run(() => load.isDone);
        var scene = load.assetBundle.LoadAssetAsync<GameObject>("Init");
        EngineLoop.Run(() => scene.isDone);
        UnityEngine.Object.Instantiate((GameObject)scene.asset);
        if (!EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000)) throw new TimeoutException("The game did not reach the Metagame scene.");
    }

    static void Edit(string path, Action<JsonNode> edit)
    {
        var json = JsonNode.Parse(File.ReadAllText(path));
        edit(json);
        File.WriteAllText(path, json.ToJsonString());
    }
}

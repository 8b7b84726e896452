// Shared by the tests: a new play session before each test, the game started as the host starts it, its items and the
// player's amounts, the server stand-in, taps and drags, and the serialized private fields the editor would set.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Transactions;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: NewSession]

/// <summary>Before each test: the engine loop's reset (every object, scene and stand-in state gone).</summary>
public sealed class NewSessionAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    public override void Before(MethodInfo methodUnderTest) { TestKit.Reset(); }
}

public static class TestKit
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly AssetBundleLoader.CheckNetworkReachability reachability = AssetBundleLoader.GetNetworkReachability;

    /// <summary>
    /// A new play session in a new save folder. EngineLoop.Reset drops objects without their OnDestroy, so the game's
    /// statics that outlive it go too: signal listeners, loaded bundles, download blocks, loaded texts, cached wallets.
    /// </summary>
    public static void Reset()
    {
        AssetBundleManager.Dispose();
        EngineLoop.Reset();
        Clear(typeof(Zenlevel.HOG.Messaging.Signals), "signals", "hashListeners");
        Clear(typeof(Zenlevel.HOG.DownloadManager.HOGDownloadManager), "blocks", "itemDB", "initialized");
        Clear(typeof(Zenlevel.Loca.Localization), "locaIds", "files");
        typeof(CurrencyTypeExtensions).GetField("currencyItemMapping", Any).SetValue(null, null);
        AssetBundleLoader.GetNetworkReachability = reachability;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N"));
    }

    static void Clear(Type type, params string[] fields)
    {
        foreach (var name in fields)
        {
            var f = type.GetField(name, Any);
            if (f.GetValue(null) is IDictionary d) d.Clear();
            else if (f.GetValue(null) is IList l) l.Clear();
            else f.SetValue(null, null);
        }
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

/// <summary>The game started as the host starts it (the Init scene up to the Metagame scene), and the player's items.</summary>
public static class Game
{
    public const int Coins = 4, Gems = 5, Energy = 6, Chapter1 = 2, Location1 = 3;

    /// <summary>Started in the session's save folder, or again in the one given, its server the stand-in given (or none
    /// listening). With content, the CDN is a copy of the stand-in's that also holds the test's own bundle (its assets
    /// added to the manifest) and its changes to the configs bundle.</summary>
    public static void Boot(string save = null, string bundle = null, Action<JsonNode> configs = null, Server server = null)
    {
        save = save ?? Application.persistentDataPath;
        string cdn = bundle == null && configs == null ? null : Cdn(Path.Combine(save, "cdn"), bundle, configs);
        InitScene.Build(save);
        var config = HOGBootstrap.Instance.GameConfig;
        if (cdn != null)
        {
            var where = config.Get<Zenlevel.HOG.Config.CDN>("cdn");
            where.aws.root = cdn.TrimStart('/');
            config.Set("cdn", where);
        }
        config.Set("server", new Zenlevel.HOG.Config.Server { ip = "127.0.0.1", port = server?.SocketPort ?? FreePort(),
            auth = new Zenlevel.HOG.Config.Auth { protocol = "http", ip = "127.0.0.1", port = server?.HttpPort ?? FreePort(), path = "/hogauth" } });
        Func<bool> metagame = () => SceneManager.GetActiveScene().name == "Metagame";
        if (!(server == null ? EngineLoop.Run(metagame, maxFrames: 3000) : Wait(metagame)))
            throw new TimeoutException("the game did not reach the Metagame scene");
        Item<Item>(413, "current_chapter");
    }

    /// <summary>The game quit and started again on the same save.</summary>
    public static void Restart()
    {
        string save = Application.persistentDataPath;
        TestKit.Reset();
        Boot(save);
    }

    static string Cdn(string cdn, string bundle, Action<JsonNode> configs)
    {
        string android = Directory.CreateDirectory(Path.Combine(cdn, "Android")).FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(InitScene.Root, "stubs", "cdn", "Android"))) File.Copy(file, Path.Combine(android, Path.GetFileName(file)));
        if (configs != null) Edit(Path.Combine(android, "configs"), configs);
        if (bundle == null) return cdn;
        File.WriteAllText(Path.Combine(android, "test"), bundle);
        Edit(Path.Combine(android, "uber_manifest"), manifest =>
        {
            var fields = manifest["assets"]["UberRemoteManifest"]["fields"];
            foreach (var asset in JsonNode.Parse(bundle)["assets"].AsObject())
            {
                fields["assetName"].AsArray().Add(asset.Key);
                fields["assetBundle"].AsArray().Add("test");
            }
            fields["manifests"].AsArray().Add(new JsonObject { ["fullName"] = "test", ["name"] = "test", ["hash"] = "00000000000000000000000000000001" });
        });
        return cdn;
    }

    static void Edit(string path, Action<JsonNode> edit)
    {
        var json = JsonNode.Parse(File.ReadAllText(path));
        edit(json);
        File.WriteAllText(path, json.ToJsonString());
    }

    /// <summary>An item as the editor makes it, added to the item database: its id, name and type, then fields as pairs.</summary>
    public static T Item<T>(int id, string name, params object[] fields) where T : Item
    {
        // As the bundle loader makes an asset whose class has no parameterless constructor.
        var item = typeof(T).GetConstructor(Type.EmptyTypes) != null ? ScriptableObject.CreateInstance<T>()
            : (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
        return Add(item, id, name, fields);
    }

    public static T Add<T>(T item, int id, string name, params object[] fields) where T : Item
    {
        // As the bundle loader leaves no serialized field null.
        typeof(Object).Assembly.GetType("UnityEngine.Internal.SerializationRules").GetMethod("FillNulls", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { item, 0 });
        item.Id = id;
        item.name = item.ItemName = name;
        item.Type = (Zenlevel.HOG.Inventory.ItemType)Enum.Parse(typeof(Zenlevel.HOG.Inventory.ItemType), typeof(T).Name);
        for (int i = 0; i < fields.Length; i += 2) item.Set((string)fields[i], fields[i + 1]);
        ModelManager.Instance.ItemDatabase.AddItem(item);
        return item;
    }

    /// <summary>Item-and-value pairs, as pack contents, rewards and requirements are listed.</summary>
    public static ReorderableListValue Values(params int[] pairs)
    {
        var list = new ReorderableListValue();
        for (int i = 0; i < pairs.Length; i += 2) list.Items.Add(new ItemValue(pairs[i], pairs[i + 1]));
        return list;
    }

    public static long Value(int itemId)
    {
        return ModelManager.Instance.Player.GetItemValue(itemId, Zenlevel.HOG.Profile.PlayerInventoryType.Inventory);
    }

    /// <summary>The player's amount of an item, written as the game writes it: an overwrite transaction.</summary>
    public static void SetValue(int itemId, long value)
    {
        var tx = new Transaction();
        tx.Overwrites.Add(new TransactionElement(itemId, value));
        Xunit.Assert.True(TransactionManager.Instance.AttemptTransaction(tx));
    }

    public static void Credit(int itemId, long amount)
    {
        var tx = new Transaction();
        tx.Credits.Add(new TransactionElement(itemId, amount));
        Xunit.Assert.True(TransactionManager.Instance.AttemptTransaction(tx));
    }

    /// <summary>Runs frames on the machine's clock until the condition holds or the time is up, for work that waits on the network.</summary>
    public static bool Wait(Func<bool> until, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!until() && clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(5);
            EngineLoop.Frame(0.05f);
        }
        return until();
    }

    public static void Tap(Vector2 screen) { Drag(screen, screen, 0); }

    public static void Tap(Component c) { Tap(Camera.main.WorldToScreenPoint(c.transform.position)); }

    public static void Drag(Vector2 from, Vector2 to, int steps = 3)
    {
        InputSimulation.PointerDown(from);
        EngineLoop.Frame(1f / 60f);
        for (int i = 1; i <= steps; i++)
        {
            InputSimulation.PointerMove(Vector2.Lerp(from, to, i / (float)steps));
            EngineLoop.Frame(1f / 60f);
        }
        InputSimulation.PointerUp(to);
        EngineLoop.Frame(1f / 60f);
    }

    /// <summary>The main camera 10 units before the origin, as a location's scene holds it.</summary>
    public static Camera MainCamera()
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    /// <summary>A location's camera rig as the scenes hold it: the controller, its end points 2 units left/right and 1 up/down, and the main camera with its post processor.</summary>
    public static CamController Rig()
    {
        var rig = new GameObject("CameraRig");
        rig.SetActive(false);
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.SetParent(rig.transform, false);
        cam.AddComponent<Camera>();
        cam.AddComponent<PostProcessor>();
        var cc = rig.AddComponent<CamController>();
        var points = new (string, Vector3)[] { ("center", Vector3.zero), ("leftEndRotation", Vector3.right * -2), ("rightEndRotation", Vector3.right * 2),
            ("bottomEndRotation", -Vector3.up), ("topEndRotation", Vector3.up), ("topLeftRotation", Vector3.zero), ("bottomLeftRotation", Vector3.zero),
            ("bottomRightRotation", Vector3.zero), ("topRightRotation", Vector3.zero) };
        foreach (var (field, pos) in points)
        {
            var t = new GameObject(field).transform;
            t.SetParent(rig.transform, false);
            t.localPosition = pos;
            cc.Set(field, t);
        }
        cc.Set("fov", 60f).Set("minFoV", 40f).Set("maxFoV", 60f);
        rig.SetActive(true);
        return cc;
    }

    public static HiddenObject HiddenObject(string name, Vector3 position, Transform parent = null)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.transform.position = position;
        o.AddComponent<BoxCollider>();
        return o.AddComponent<HiddenObject>();
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>The server stand-in on free ports, stopped when disposed.</summary>
    public sealed class Server : IDisposable
    {
        readonly Process process;
        public readonly int HttpPort = FreePort(), SocketPort = FreePort();

        public Server()
        {
            process = Process.Start(new ProcessStartInfo("dotnet", $"Server.dll {HttpPort} {SocketPort}")
                { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
        }

        /// <summary>The game leaves the server first, so no read is left waiting on the stopped one.</summary>
        public void Dispose()
        {
            NetworkLayerManager.Instance.Disconnect();
            process.Kill();
            process.WaitForExit();
        }
    }
}

/// <summary>A location's scene as its file holds it, built when the game loads the scene: the test's objects (children of
/// the root "Location", whose pool config takes them), the score manager and the game mode.</summary>
public sealed class LocationScene : MonoBehaviour
{
    public static HOGameMode Mode;
    Action build;

    public static void Build<T>(GameModeType type, Action<Transform> objects) where T : HOGameMode
    {
        Mode = null;
        var go = new GameObject("LocationScene");
        DontDestroyOnLoad(go);
        go.AddComponent<LocationScene>().build = () =>
        {
            new GameObject("ScoreManager").AddComponent<ScoreManager>();
            var root = new GameObject("Location");
            objects(root.transform);
            root.AddComponent<HiddenObjectPoolConfig>().AutoFill();
            Mode = root.AddComponent<T>();
            Mode.Type = type;
        };
    }

    void Update()
    {
        if (Mode == null && SceneManager.GetActiveScene().name == "Location1") build();
    }
}

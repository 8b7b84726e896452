// Shared by the metagame tests: the game as HOGBootstrap starts it once the CDN's configs bundle is in (the config
// prefab, the item database with a test's own items added, the model, then the modules), in a fresh save folder.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Zenlevel.HOG;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Transactions;

public static class Boot
{
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    public static ItemDatabase Game(params Item[] items)
    {
        TestKit.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "hog-game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        var load = AssetBundle.LoadFromFileAsync(Path.Combine(Root, "stubs", "cdn", "Android", "configs"));
        EngineLoop.Run(() => load.isDone);
        var configs = load.assetBundle.LoadAssetAsync<GameObject>(ConfigManager.ASSET_NAME);
        var itemDb = load.assetBundle.LoadAssetAsync<ItemDatabase>(ItemDatabase.ASSET_NAME);
        EngineLoop.Run(() => configs.isDone && itemDb.isDone);
        UnityEngine.Object.Instantiate((GameObject)configs.asset).name = ConfigManager.ASSET_NAME;
        var db = (ItemDatabase)itemDb.asset;
        foreach (var item in items) db.AddItem(item);
        ModelManager.Instance.Initialize(db);
        ConfigManager.Instance.Initialize(db);
        TransactionManager.Instance.Initialize();
        return db;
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

        /// <summary>The network started as HOGBootstrap starts it, for a new guest.</summary>
        public void Connect()
        {
            var player = ModelManager.Instance.Player;
            player.GuestId = "guest-" + Guid.NewGuid().ToString("N");
            player.AuthenticationProvider = AuthenticationProvider.Guest;
            NetworkLayerManager.Instance.Initialize(new Zenlevel.HOG.Config.Server { ip = "localhost", port = SocketPort,
                auth = new Zenlevel.HOG.Config.Auth { protocol = "http", ip = "127.0.0.1", port = HttpPort, path = "/hogauth" } },
                player.GuestId, player.AuthenticationProvider);
        }

        /// <summary>The game leaves the server first, so no read is left waiting on the stopped one.</summary>
        public void Dispose()
        {
            NetworkLayerManager.Instance.Disconnect();
            process.Kill();
            process.WaitForExit();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }

    /// <summary>Runs frames on the machine's clock until the condition holds or the time is up, for work that waits on the network.</summary>
    public static bool Wait(Func<bool> until, int seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!until() && clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(5);
            EngineLoop.Frame(1f / 60f);
        }
        return until();
    }

    /// <summary>A UI object as the editor makes one: on the UI layer, with a RectTransform, under the given parent.</summary>
    public static T UI<T>(string name, Component parent = null) where T : Component
    {
        var go = new GameObject(name) { layer = 5 };
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The editor's wiring of a UI prefab: each serialized field left empty that holds an engine part (Text,
    /// Image, Button, a ScrollRect with its viewport and content...), a GameObject, or an array of two of them, gets a
    /// child made for it. Fields holding the game's own parts are set by the test.</summary>
    public static T Wire<T>(this T component) where T : Component
    {
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                bool engine = element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element) && !element.IsAbstract
                    && (element.Namespace ?? "").StartsWith("UnityEngine");
                var value = field.GetValue(component);
                if (!engine || (field.IsPrivate && !field.IsDefined(typeof(SerializeField))) || (value is Array a ? a.Length > 0 : value as UnityEngine.Object != null)) continue;
                var parts = Enumerable.Range(0, field.FieldType.IsArray ? 2 : 1).Select(i => Part(field.Name + i, element, component)).ToArray();
                if (field.FieldType.IsArray)
                {
                    var array = Array.CreateInstance(element, parts.Length);
                    Array.Copy(parts, array, parts.Length);
                    field.SetValue(component, array);
                }
                else field.SetValue(component, parts[0]);
            }
        }
        return component;
    }

    static object Part(string name, Type type, Component parent)
    {
        var rect = UI<RectTransform>(name, parent);
        if (type == typeof(GameObject)) return rect.gameObject;
        var part = rect.gameObject.GetComponent(type) ?? rect.gameObject.AddComponent(type);
        var scroll = part as UnityEngine.UI.ScrollRect;
        if (scroll != null)
        {
            scroll.viewport = UI<RectTransform>("Viewport", scroll);
            scroll.content = UI<RectTransform>("Content", scroll.viewport);
        }
        return part;
    }

    /// <summary>The Init scene's UI canvas: the manager with its panel and dialog layers, and the panel that flies
    /// currencies and items; prefabs built by a test go under the returned inactive holder.</summary>
    public static Transform Canvas()
    {
        var canvas = UI<Canvas>("UI");
        canvas.gameObject.SetActive(false);
        UI<Zenlevel.HOG.UI.PanelUILayer>("PanelLayer", canvas);
        var dialogs = UI<Zenlevel.HOG.UI.DialogUILayer>("DialogLayer", canvas);
        var popups = UI<Zenlevel.HOG.UI.DialogProtoLayer>("Popups", dialogs);
        popups.Set("darkenBgObject", UI<RectTransform>("DarkenBG", popups).gameObject);
        dialogs.Set("priorityLayer", popups);
        var camera = new GameObject("UICamera").AddComponent<Camera>();
        camera.gameObject.AddComponent<PostProcessor>();
        camera.transform.SetParent(canvas.transform, false);
        canvas.worldCamera = camera;
        canvas.gameObject.AddComponent<Zenlevel.HOG.UI.UIManager>().Set("bgParticles", UI<RectTransform>("BGParticles", canvas).gameObject);
        canvas.gameObject.SetActive(true);
        var prefabs = UI<RectTransform>("Prefabs");
        prefabs.gameObject.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs.gameObject);
        var flying = UI<Zenlevel.HOG.UI.Metagame.FlyingElementComponent>("FlyingElement", prefabs);
        flying.Set("image", UI<UnityEngine.UI.Image>("Image", flying));
        UI<Zenlevel.HOG.UI.Metagame.FlyingElementsPanelController>("FlyingElementsPanel", canvas).Set("template", flying);
        // The CDN's UI config holds no flying-element settings: the editor's defaults.
        ConfigManager.Instance.UIConfig.Set("flyingElementConfig", ScriptableObject.CreateInstance<Zenlevel.HOG.UI.FlyingElementUIConfig>());
        return prefabs;
    }

    /// <summary>Runs frames until the condition holds, as the game waits on its animations.</summary>
    public static bool Frames(Func<bool> until, int frames = 2000)
    {
        return EngineLoop.Run(until, 1f / 30f, frames);
    }

    /// <summary>An item of the database as the editor makes it: its id, name and type, then the fields given as pairs.</summary>
    public static T Item<T>(int id, string name, params object[] fields) where T : Item
    {
        var item = ScriptableObject.CreateInstance<T>();
        item.Id = id;
        item.name = item.ItemName = name;
        item.Type = (Zenlevel.HOG.Inventory.ItemType)Enum.Parse(typeof(Zenlevel.HOG.Inventory.ItemType), typeof(T).Name);
        for (int i = 0; i < fields.Length; i += 2) item.Set((string)fields[i], fields[i + 1]);
        return item;
    }

    /// <summary>Item-and-value pairs, as pack contents, rewards and requirements are listed.</summary>
    public static ReorderableListValue Values(params int[] pairs)
    {
        var list = new ReorderableListValue();
        for (int i = 0; i < pairs.Length; i += 2) list.Items.Add(new ItemValue(pairs[i], pairs[i + 1]));
        return list;
    }

    static string FindRoot(string dir)
    {
        return File.Exists(Path.Combine(dir, "HOG.slnx")) ? dir : FindRoot(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dir)));
    }
}

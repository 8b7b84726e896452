// Shared by the metagame tests: screens and their parts as the editor makes them, built in code. Every serialized
// Object field left unset gets its own child holding a component of the field's type (or a fresh asset), a few levels deep.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Zenlevel.HOG.UI;
using Object = UnityEngine.Object;

public static class ScreenKit
{
    /// <summary>The object as a prefab holds it; setup sets what the editor would, then Awake runs.</summary>
    public static T Build<T>(Action<T> setup = null, Transform parent = null, int depth = 4) where T : Component
    {
        return (T)Build(typeof(T), typeof(T).Name, parent, depth, c => setup?.Invoke((T)c));
    }

    /// <summary>A screen built and registered under the game's UI, as the screen loader registers its prefabs.</summary>
    public static T Screen<T>(string id, Action<T> setup = null) where T : Component, IUIScreenController
    {
        var screen = Build(setup);
        screen.name = id;
        UIManager.Instance.RegisterScreen(id, screen, screen.transform);
        return screen;
    }

    /// <summary>A dialog the navigation bar opens: it comes to the front and hides the one it replaces.</summary>
    public static T Tab<T>(string id, Action<T> setup = null) where T : Component, IDialogScreenController
    {
        return Screen<T>(id, tab =>
        {
            var properties = tab.Get<IDialogProperties>("properties");
            properties.DialogPriority = DialogPriority.ForceForeground;
            properties.HideOnForegroundLost = true;
            setup?.Invoke(tab);
        });
    }

    static Component Build(Type type, string name, Transform parent, int depth, Action<Component> setup = null)
    {
        var go = new GameObject(name) { layer = 5 };
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        var made = go.AddComponent(type);
        var selectable = made as UnityEngine.UI.Selectable;
        if (selectable != null) selectable.image = go.AddComponent<UnityEngine.UI.Image>();
        foreach (var c in go.GetComponentsInChildren<Component>(true)) Fill(c, depth);
        setup?.Invoke(made);
        go.SetActive(true);
        return made;
    }

    static Transform Holder(Transform parent)
    {
        var holder = parent.Find("prefabs");
        if (holder != null) return holder;
        var go = new GameObject("prefabs");
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        return go.transform;
    }

    /// <summary>One entry per state, each with no elements of its own.</summary>
    static void States(System.Collections.IList entries, Type entryType)
    {
        var key = entryType.BaseType.GetField("key", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (var state in Enum.GetValues(key.FieldType))
        {
            var entry = Activator.CreateInstance(entryType);
            key.SetValue(entry, state);
            entryType.BaseType.GetField("elements", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(entry, new System.Collections.Generic.List<GameObject>());
            entries.Add(entry);
        }
    }

    static void Fill(Component c, int depth)
    {
        for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var ft = f.FieldType;
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                if (f.Name == "stateConfiguration") States((System.Collections.IList)f.GetValue(c), ft.GetGenericArguments()[0]);
                if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || (Object)f.GetValue(c) != null) continue;
                if (typeof(Component).IsAssignableFrom(ft))
                {
                    if (depth == 0) continue;
                    // Templates and prefabs are copied by the screen: they sit under an inactive holder, so only the copies run.
                    bool copied = f.Name.ToLower().Contains("template") || f.Name.ToLower().Contains("prefab");
                    f.SetValue(c, Build(ft, f.Name, copied ? Holder(c.transform) : c.transform, depth - 1));
                }
                else if (ft == typeof(GameObject)) f.SetValue(c, Build(typeof(RectTransform), f.Name, c.transform, 0).gameObject);
                else if (typeof(ScriptableObject).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, typeof(ScriptableObject).GetMethod("CreateInstance", Type.EmptyTypes).MakeGenericMethod(ft).Invoke(null, null));
                else if (ft == typeof(Material)) f.SetValue(c, new Material(Shader.Find("UI/Default")));
            }
        }
    }
}

/// <summary>Base of the tests that start the game: the bundle loader it initialized is let go after each.</summary>
public abstract class GameTest : IDisposable
{
    public void Dispose()
    {
        Zenlevel.AssetBundle.AssetBundleManager.Dispose();
    }
}

/// <summary>The game started as the host starts it (the Init scene up to the Metagame scene), and the player's items.</summary>
public static class Game
{
    public const int Coins = 4, Gems = 5, Energy = 6, Chapter1 = 2, Location1 = 3;

    /// <summary>Started in a fresh save folder, or again in the one given. With content, the CDN is a copy of the stand-in's
    /// that also holds the test's own bundle (its assets added to the manifest) and its changes to the configs bundle.</summary>
    public static void Boot(string save = null, string bundle = null, Action<JsonNode> configs = null)
    {
        TestKit.Reset();
        typeof(Zenlevel.HOG.DownloadManager.HOGDownloadManager).GetField("itemDB", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        save = save ?? Path.Combine(Path.GetTempPath(), "hog-map-" + Guid.NewGuid().ToString("N"));
        string cdn = bundle == null && configs == null ? null : Cdn(Path.Combine(save, "cdn"), bundle, configs);
        InitScene.Build(save);
        if (cdn != null)
        {
            var config = Zenlevel.HOG.HOGBootstrap.Instance.GameConfig;
            var where = config.Get<Zenlevel.HOG.Config.CDN>("cdn");
            where.aws.root = cdn.TrimStart('/');
            config.Set("cdn", where);
        }
        if (!EngineLoop.Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Metagame", maxFrames: 3000))
            throw new TimeoutException("the game did not reach the Metagame scene");
        Item<Zenlevel.HOG.Inventory.Items.Item>(413, "current_chapter");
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
    public static T Item<T>(int id, string name, params object[] fields) where T : Zenlevel.HOG.Inventory.Items.Item
    {
        // As the bundle loader makes an asset whose class has no parameterless constructor.
        var item = typeof(T).GetConstructor(Type.EmptyTypes) != null ? ScriptableObject.CreateInstance<T>()
            : (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
        return Add(item, id, name, fields);
    }

    public static T Add<T>(T item, int id, string name, params object[] fields) where T : Zenlevel.HOG.Inventory.Items.Item
    {
        // As the bundle loader leaves no serialized field null.
        typeof(Object).Assembly.GetType("UnityEngine.Internal.SerializationRules").GetMethod("FillNulls", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { item, 0 });
        item.Id = id;
        item.name = item.ItemName = name;
        item.Type = (Zenlevel.HOG.Inventory.ItemType)Enum.Parse(typeof(Zenlevel.HOG.Inventory.ItemType), typeof(T).Name);
        for (int i = 0; i < fields.Length; i += 2) item.Set((string)fields[i], fields[i + 1]);
        Zenlevel.HOG.Model.ModelManager.Instance.ItemDatabase.AddItem(item);
        return item;
    }

    public static Zenlevel.HOG.Inventory.Items.ReorderableListValue Values(params int[] pairs)
    {
        var list = new Zenlevel.HOG.Inventory.Items.ReorderableListValue();
        for (int i = 0; i < pairs.Length; i += 2) list.Items.Add(new Zenlevel.HOG.Inventory.Items.ItemValue(pairs[i], pairs[i + 1]));
        return list;
    }

    public static long Value(int itemId)
    {
        return Zenlevel.HOG.Model.ModelManager.Instance.Player.GetItemValue(itemId, Zenlevel.HOG.Profile.PlayerInventoryType.Inventory);
    }

    /// <summary>The player's amount of an item, written as the game writes it: an overwrite transaction.</summary>
    public static void SetValue(int itemId, long value)
    {
        var tx = new Zenlevel.HOG.Transactions.Transaction();
        tx.Overwrites.Add(new Zenlevel.HOG.Transactions.TransactionElement(itemId, value));
        if (!Zenlevel.HOG.Transactions.TransactionManager.Instance.AttemptTransaction(tx)) throw new InvalidOperationException("overwrite refused");
    }
}

// Shared by the tests: screens and their parts as the editor makes them, built in code. Every serialized Object field
// left unset gets its own child holding a component of the field's type (or a fresh asset), a few levels deep.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenlevel.HOG.UI;
using Object = UnityEngine.Object;

public static class ScreenKit
{
    static Transform prefabs;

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

    /// <summary>The panel of the game's UI that flies currencies and items to their places.</summary>
    public static void FlyingElements()
    {
        Build<Zenlevel.HOG.UI.Metagame.FlyingElementsPanelController>(parent: UIManager.Instance.transform);
    }

    /// <summary>A game mode's panels, as the UI config lists them.</summary>
    public static void Screens(Zenlevel.HOG.GameMode.GameModeType mode, string panelId)
    {
        var screens = ScriptableObject.CreateInstance<Zenlevel.HOG.GameMode.GameModeUIConfig>().Set("panelIds", new[] { panelId });
        Zenlevel.HOG.ConfigManager.Instance.UIConfig.Get<GameModeUIConfigList>("uiForGameModes").Items.Add(new GameModeUIConfigEntry().Set("gameModeType", mode).Set("gameModeConfig", screens));
    }

    /// <summary>A bare UI object: on the UI layer, with a RectTransform, under the given parent.</summary>
    public static T UI<T>(string name, Component parent = null) where T : Component
    {
        var go = new GameObject(name) { layer = 5 };
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The editor's wiring of a component added by the test: its unset fields filled as Build fills them.</summary>
    public static T Wire<T>(this T component, int depth = 2) where T : Component
    {
        Fill(component, depth);
        return component;
    }

    /// <summary>Where a test keeps the prefabs a screen copies: inactive, so only the copies run.</summary>
    public static Transform Prefabs
    {
        get
        {
            if (prefabs == null)
            {
                prefabs = new GameObject("Prefabs").transform;
                prefabs.gameObject.SetActive(false);
                Object.DontDestroyOnLoad(prefabs.gameObject);
            }
            return prefabs;
        }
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

    /// <summary>Fills the unset fields; an array of parts gets two, an engine base class its first concrete kind.</summary>
    static void Fill(Component c, int depth)
    {
        for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                if (f.Name == "stateConfiguration") States((System.Collections.IList)f.GetValue(c), f.FieldType.GetGenericArguments()[0]);
                var value = f.GetValue(c);
                if (value is Array a ? a.Length > 0 : value is Object o && o != null) continue;
                var ft = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (ft.IsAbstract && typeof(Component).IsAssignableFrom(ft) && ft.Assembly != typeof(UIManager).Assembly)
                    ft = ft.Assembly.GetTypes().FirstOrDefault(k => !k.IsAbstract && ft.IsAssignableFrom(k));
                if (ft == null || !typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract) continue;
                if (!f.FieldType.IsArray) f.SetValue(c, Part(ft, f.Name, c, depth));
                else if (typeof(Component).IsAssignableFrom(ft) && depth > 0 || ft == typeof(GameObject))
                {
                    var parts = Array.CreateInstance(ft, 2);
                    for (int i = 0; i < 2; i++) parts.SetValue(Part(ft, f.Name + i, c, depth), i);
                    f.SetValue(c, parts);
                }
            }
        }
    }

    static object Part(Type ft, string name, Component c, int depth)
    {
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (depth == 0) return null;
            // Templates and prefabs are copied by the screen: they sit under an inactive holder, so only the copies run.
            bool copied = name.ToLower().Contains("template") || name.ToLower().Contains("prefab");
            return Build(ft, name, copied ? Holder(c.transform) : c.transform, depth - 1);
        }
        if (ft == typeof(GameObject)) return Build(typeof(RectTransform), name, c.transform, 0).gameObject;
        if (typeof(ScriptableObject).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) return typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(ft).Invoke(null, null);
        if (ft == typeof(Material)) return new Material(Shader.Find("UI/Default"));
        return null;
    }
}

// The asset bundle stand-in's own file format (not Unity's), read by AssetBundle; FORMAT.md beside this file tells how to write one.
//
// A bundle file is UTF-8 JSON:
//   { "scenes": ["SceneName", ...],                       scene names the bundle holds (not read: SceneManager loads any name)
//     "assets": { "AssetName": ASSET, ... } }              assets by name (LoadAsset matches the name, case-insensitive)
// ASSET, any Object but a prefab:  { "type": "Full.Type.Name", "fields": { FIELD: VALUE, ... } }
// ASSET, a prefab:                 { "type": "UnityEngine.GameObject", GAMEOBJECT }
// GAMEOBJECT: "active": true, "layer": 0, "tag": "Untagged",
//             "components": [ { "type": "Full.Type.Name", "enabled": true, "fields": { ... } } ],
//             "children": [ { "name": "Child", GAMEOBJECT } ]          (all optional)
// Types are full or assembly-qualified names, found across the loaded assemblies. Fields follow the serialization rules
// (SerializationRules.Fields): a number, string, bool, enum (name or number), Unity struct ({"x":1,"y":2}), array or
// list ([...]), [Serializable] object ({ FIELD: VALUE }; "$type" picks a subclass), or an Object reference:
// null, {"$ref": "AssetName"} or, inside a prefab, {"$ref": "AssetName/Child/Path", "component": "TypeName"}.
// Prefabs are asset objects (in no scene, never run); unlisted fields keep their defaults, no serialized field stays null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    internal sealed class BundleFile
    {
        private readonly JObject assets;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal BundleFile(byte[] data)
        {
            var root = JObject.Parse(System.Text.Encoding.UTF8.GetString(data));
            assets = root["assets"] as JObject;
            if (assets == null) throw new InvalidDataException("no \"assets\" object");
        }

        /// <summary>The named asset, made on first use and the same object afterwards; null when the bundle has none.</summary>
        internal Object Load(string name)
        {
            Object obj;
            if (loaded.TryGetValue(name, out obj)) return obj;
            var entry = assets.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (entry == null) return null;
            var node = (JObject)entry.Value;
            var type = FindType((string)node["type"]);
            if (type == typeof(GameObject))
            {
                var pending = new List<KeyValuePair<object, JObject>>();
                loaded[name] = obj = Build(node, entry.Name, null, pending);
                foreach (var p in pending) Fill(p.Key, p.Value);
                return obj;
            }
            loaded[name] = obj = (Object)SerializationRules.New(type);
            obj.name = entry.Name;
            Fill(obj, node["fields"] as JObject);
            if (obj is ScriptableObject)
            {
                EngineLoop.Call(obj, "Awake");
                EngineLoop.Call(obj, "OnEnable");
            }
            return obj;
        }

        internal void DestroyAll()
        {
            foreach (var o in loaded.Values) o.DestroyNow();
        }

        /// <summary>The objects and components of a prefab; their fields are filled once the whole hierarchy exists.</summary>
        private static GameObject Build(JObject node, string name, Transform parent, List<KeyValuePair<object, JObject>> pending)
        {
            var go = new GameObject(name, true) { layer = (int?)node["layer"] ?? 0, tag = (string)node["tag"] ?? "Untagged" };
            go.SetActive((bool?)node["active"] ?? true);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (JObject c in node["components"] ?? new JArray())
            {
                var type = FindType((string)c["type"]);
                Component component;
                if (typeof(Transform).IsAssignableFrom(type)) component = go.AddComponent(type);
                else
                {
                    component = (Component)Activator.CreateInstance(type, true);
                    component.gameObject = go;
                    go.components.Add(component);
                }
                var behaviour = component as Behaviour;
                if (behaviour != null) behaviour.enabledField = (bool?)c["enabled"] ?? true;
                pending.Add(new KeyValuePair<object, JObject>(component, c["fields"] as JObject));
            }
            foreach (JObject child in node["children"] ?? new JArray()) Build(child, (string)child["name"], go.transform, pending);
            return go;
        }

        private void Fill(object obj, JObject fields)
        {
            if (fields != null)
            {
                var known = SerializationRules.Fields(obj.GetType());
                foreach (var p in fields.Properties().Where(p => p.Name != "$type"))
                {
                    var f = known.FirstOrDefault(k => k.Name == p.Name);
                    if (f == null) Debug.LogWarning("Bundle: " + obj.GetType().FullName + " has no serialized field " + p.Name);
                    else f.SetValue(obj, Read(p.Value, f.FieldType));
                }
            }
            SerializationRules.FillNulls(obj);
        }

        private object Read(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference((JObject)token, type);
            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                var items = token.Select(t => Read(t, element)).ToList();
                var list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                }
                return list;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.IsValueType && type.Namespace == "UnityEngine")) return token.ToObject(type);
            var node = (JObject)token;
            var actual = node["$type"] == null ? type : FindType((string)node["$type"]);
            var obj = SerializationRules.New(actual);
            Fill(obj, node);
            return obj;
        }

        /// <summary>{"$ref":"Asset"} or {"$ref":"Asset/Child/Path","component":"TypeName"}: the asset, or the object or component inside a prefab.</summary>
        private Object Reference(JObject node, Type type)
        {
            var path = (string)node["$ref"];
            int slash = path.IndexOf('/');
            var target = Load(slash < 0 ? path : path.Substring(0, slash));
            var go = target as GameObject;
            if (go == null) return type.IsInstanceOfType(target) ? target : null;
            if (slash >= 0)
            {
                var t = go.transform.Find(path.Substring(slash + 1));
                if (t == null) return null;
                go = t.gameObject;
            }
            var component = (string)node["component"];
            if (component != null) return go.components.FirstOrDefault(c => c.GetType().Name == component || c.GetType().FullName == component);
            return type.IsInstanceOfType(go) ? (Object)go : go.GetComponent(type);
        }

        private static Type FindType(string name)
        {
            var type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidDataException("unknown type " + name);
            return type;
        }
    }
}

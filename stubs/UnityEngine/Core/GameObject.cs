// Stand-in for Unity's UnityEngine.GameObject: components, active state, tag/layer, Find and the hierarchy copy behind Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.SceneData sceneData;
        internal readonly bool isAsset;
        private bool active = true;

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag, while Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>An asset (a prefab in a bundle) lives in no scene and never runs its components; Instantiate makes live copies.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            SetTransform(new Transform());
            if (asset) return;
            sceneData = SceneManagement.SceneManager.ActiveData;
            EngineLoop.objects.Add(this);
        }

        private void SetTransform(Transform t)
        {
            t.gameObject = this;
            if (transform != null) components[0] = t; else components.Insert(0, t);
            transform = t;
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { var p = transform.parent; return active && (p == null ? !isAsset : p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (value && !was) Activate();
            else if (!value && was) EngineLoop.Deactivate(this);
        }

        /// <summary>Runs Awake/OnEnable through the subtree when it is live.</summary>
        internal void Activate()
        {
            if (activeInHierarchy) EngineLoop.Activate(this);
        }

        /// <summary>
        /// This is a plain string comparison. Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string value) { return tag == value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// Only RequireComponent is honored. Unity refuses a second component marked
        /// DisallowMultipleComponent, which this stub adds anyway.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null) AddComponent(r.type);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform)) SetTransform(transform.ConvertTo((Transform)Activator.CreateInstance(type, true)));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Internal.SerializationRules.FillNulls(c);
            c.gameObject = this;
            components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.behaviours.Add(mb);
                if (activeInHierarchy) EngineLoop.Awaken(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var go in child.gameObject.Subtree(includeInactive)) yield return go;
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active object by name, or by a path from a root ("a/b/c").</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in EngineLoop.objects.Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) EngineLoop.Deactivate(this);
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) c.DestroyNow();
            transform.SetParent(null, false);
            EngineLoop.objects.Remove(this);
            base.DestroyNow();
        }

        /// <summary>Copies this subtree (objects, transforms, components without their fields) under parent, recording original to copy in map.</summary>
        internal GameObject CloneHierarchy(Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(name, false) { active = active, layer = layer, tag = tag };
            map[this] = go;
            go.SetTransform(transform.CloneLocal());
            map[transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                var mb = copy as MonoBehaviour;
                if (mb != null) EngineLoop.behaviours.Add(mb);
                var b = copy as Behaviour;
                if (b != null) b.enabledField = ((Behaviour)c).enabledField;
                map[c] = copy;
            }
            foreach (var child in transform.children) child.gameObject.CloneHierarchy(go.transform, map);
            return go;
        }
    }
}

// Stand-in for Unity's UnityEngine.Object: identity, the destroyed-equals-null rule, Destroy, Instantiate, Find.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private int id = ++nextId;
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get { var c = this as Component; return c != null ? c.gameObject.objectName : objectName; }
            set { var c = this as Component; if (c != null) c.gameObject.objectName = value; else objectName = value; }
        }

        public int GetInstanceID() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

        public override int GetHashCode() { return id; }

        /// <summary>A field-for-field copy with its own identity; a stand-in holding unserialized state (a table) overrides it to copy that too.</summary>
        internal virtual Object Clone()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            return copy;
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Unity refuses to destroy a Transform and logs an error, while this stub queues it
            // like any component. There is also no delayed Destroy(obj, t) overload.
            if (!IsNull(obj)) EngineLoop.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.sceneData = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original)) throw new System.ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>();
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = original.Clone();
                copy.objectName = original.name + "(Clone)";
                Internal.SerializationRules.CopyFields(original, copy, map);
                return (T)copy;
            }
            var clone = go.CloneHierarchy(null, map);
            clone.name = go.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform)) Internal.SerializationRules.CopyFields(pair.Key, pair.Value, map);
            }
            clone.Activate();
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components on active objects are searched. Asking for GameObject or a
            // non-component type returns an empty array here, where Unity would return those
            // objects.
            return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }
}

// The stand-in's own statement of Unity's serialization rules (not Unity's API), shared by Instantiate, JsonUtility and asset bundles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Internal
{
    internal static class SerializationRules
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized], static, const or readonly, of a serializable type; base classes first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (cache.TryGetValue(type, out fields)) return fields;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            fields = chain.SelectMany(t => t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                .ToArray();
            return cache[type] = fields;
        }

        /// <summary>Primitives, strings, enums, Unity structs, Object references, [Serializable] own types (an abstract one holds its subclasses, as PlayMaker's actions), and one-level arrays and List&lt;T&gt; of those.</summary>
        internal static bool IsSerializable(Type t)
        {
            var element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (element != null) return !element.IsArray && !typeof(IList).IsAssignableFrom(element) && IsSerializable(element);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        /// <summary>As Unity's serializer leaves no serialized field null: strings become "", arrays and lists empty, [Serializable] classes new instances.</summary>
        internal static void FillNulls(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t.IsAbstract) continue;
                var value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                f.SetValue(obj, value);
                if (!(value is string) && !(value is IList)) FillNulls(value, depth + 1);
            }
        }

        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
        }

        /// <summary>Copies the serialized fields of from onto to, deep-copying values and mapping Object references through map.</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        internal static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Namespace == "UnityEngine")) return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            var obj = t.IsValueType ? value : New(t);
            CopyFields(value, obj, map);
            return obj;
        }
    }
}

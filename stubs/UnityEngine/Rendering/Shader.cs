// Stand-in for Unity's UnityEngine.Shader: shaders by name (each name found is one shader), property ids, and the global keywords and properties, held as state.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly HashSet<string> globalKeywords = new HashSet<string>();
        private static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        static Shader()
        {
            EngineLoop.OnReset += () => { globalKeywords.Clear(); globals.Clear(); };
        }

        private Shader() { }

        /// <summary>The shader of that name; every name is known, as no shaders are built.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>One id per name for the life of the program.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void EnableKeyword(string keyword) { globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return globalKeywords.Contains(keyword); }

        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalInt(string name, int value) { globals[name] = value; }
    }
}

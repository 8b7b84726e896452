// Stand-in for Unity's UnityEngine.Resources: the engine's built-in resources, and the unused-asset sweep.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> builtin = new Dictionary<string, Object>();

        /// <summary>One object of the type per path, named after the file (e.g. the Arial font).</summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            Object resource;
            if (!builtin.TryGetValue(type.FullName + "/" + path, out resource))
            {
                resource = (Object)Activator.CreateInstance(type, true);
                resource.name = Path.GetFileNameWithoutExtension(path);
                builtin[type.FullName + "/" + path] = resource;
            }
            return resource;
        }

        /// <summary>Assets nothing references are left to the garbage collector.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}

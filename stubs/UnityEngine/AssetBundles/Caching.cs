// Stand-in for Unity's UnityEngine.Caching: downloaded bundles kept as <persistentDataPath>/AssetBundleCache/<bundle file name>/<hash>.
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }

        private static string Root { get { return Path.Combine(Application.persistentDataPath, "AssetBundleCache"); } }

        /// <summary>The cached copy of a bundle: keyed, as Unity does, by the last segment of its URL and by its hash.</summary>
        internal static string PathOf(string url, Hash128 hash)
        {
            var file = url.Split('?')[0];
            return Path.Combine(Root, file.Substring(file.LastIndexOf('/') + 1), hash.ToString());
        }

        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(PathOf(url, hash)); }

        public static bool CleanCache()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            return true;
        }
    }
}

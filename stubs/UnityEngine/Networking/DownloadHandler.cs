// Stand-in for Unity's UnityEngine.Networking download handlers: DownloadHandler, DownloadHandlerBuffer and DownloadHandlerAssetBundle (with the Caching folder).
using System.IO;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        public byte[] data { get; private set; }

        /// <summary>The content when it is at hand without a request.</summary>
        internal virtual byte[] Cached() { return null; }

        internal virtual void Receive(byte[] bytes) { data = bytes; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Reads the downloaded bundle; with a valid hash it is kept in the Caching folder and read from there next time.</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string url;
        private readonly Hash128 hash;

        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc)
        {
            this.url = url;
            this.hash = hash;
        }

        public AssetBundle assetBundle { get; private set; }

        internal override byte[] Cached()
        {
            return hash.isValid && Caching.IsVersionCached(url, hash) ? File.ReadAllBytes(Caching.PathOf(url, hash)) : null;
        }

        internal override void Receive(byte[] bytes)
        {
            var name = url.Split('?')[0];
            assetBundle = AssetBundle.Open(bytes, name.Substring(name.LastIndexOf('/') + 1));
            if (assetBundle == null || !hash.isValid || Caching.IsVersionCached(url, hash)) return;
            var path = Caching.PathOf(url, hash);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
    }
}

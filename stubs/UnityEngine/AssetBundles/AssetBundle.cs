// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleCreateRequest and AssetBundleRequest: bundles in the stand-in's own format (BundleFile.cs), finished at the next frame.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private BundleFile file;

        /// <summary>Reads a bundle; null (with the error logged) when the data is no bundle.</summary>
        internal static AssetBundle Open(byte[] data, string name)
        {
            try
            {
                return new AssetBundle { file = new BundleFile(data), name = name };
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read the AssetBundle '" + name + "': " + e.Message);
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            AssetBundle bundle = null;
            // The file is read and parsed here, during the call, and only the result waits for the
            // next frame; Unity reads the bundle in the background instead.
            if (File.Exists(path)) bundle = Open(File.ReadAllBytes(path), Path.GetFileName(path));
            else Debug.LogError("Unable to open archive file: " + path);
            EngineLoop.Post(() =>
            {
                request.assetBundle = bundle;
                request.Finish();
            });
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            var request = new AssetBundleRequest();
            Object asset = null;
            if (file == null) Debug.LogError("The AssetBundle '" + this.name + "' has been unloaded.");
            else
            {
                try { asset = file.Load(name); }
                catch (Exception e) { Debug.LogError("Failed to load '" + name + "' from the AssetBundle '" + this.name + "': " + e.Message); }
            }
            EngineLoop.Post(() =>
            {
                request.asset = asset is T ? asset : null;
                request.Finish();
            });
            return request;
        }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (file == null) return;
            if (unloadAllLoadedObjects) file.DestroyAll();
            file = null;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

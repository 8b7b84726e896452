/*
 * Persists the names and hash strings of bundles recorded on this device as JSON under
 * Application.persistentDataPath. The two are kept in parallel lists, where the same index pairs a
 * name with its hash. Load reads the file, or starts empty when the file is missing. SetBundle
 * records a manifest and saves at once, and CleanCache deletes the file. Lookups parse the stored
 * string into a Hash128 on every call.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Scripting;

namespace Zenlevel.AssetBundle
{
    [System.Serializable]
    [Preserve]
    public class AssetBundleLocalManifest
    {
        [SerializeField] private List<string> loadedBundlesNames = new List<string>();
        [SerializeField] private List<string> loadedBundlesHashes = new List<string>();

        private static string LocalPath { get { return Application.persistentDataPath + "/" + "AssetBundleLocalManifest.asset"; } }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<string> LoadedBundlesNames { get { return loadedBundlesNames; } }

        public Hash128 GetHash(string bundleName)
        {
            Hash128 hash;
            // The boolean result is ignored because TryGetBundleHash already sets EMPTY_HASH_128
            // when the name is absent.
            TryGetBundleHash(bundleName, out hash);
            return hash;
        }

        public bool TryGetBundleHash(string bundleName, out Hash128 hash)
        {
            int index = this.loadedBundlesNames.IndexOf(bundleName);
            if (index < 0)
            {
                hash = AssetBundleManifest.EMPTY_HASH_128;
                return false;
            }

            hash = Hash128.Parse(this.loadedBundlesHashes[index]);
            return true;
        }

        /// <summary>
        /// Matches the full name, variant included, as stored by SetBundle from manifest.FullName.
        /// </summary>
        public bool HasBundle(string bundleFullName) { return this.loadedBundlesNames.Contains(bundleFullName); }

        public void SetBundle(AssetBundleManifest manifest)
        {
            // Each call replaces the hash of a stored name or appends a new entry, and writes the whole file to disk.
            int index = this.loadedBundlesNames.IndexOf(manifest.FullName);
            if (index >= 0)
            {
                this.loadedBundlesHashes[index] = manifest.StringHash;
            }
            else
            {
                this.loadedBundlesNames.Add(manifest.FullName);
                this.loadedBundlesHashes.Add(manifest.StringHash);
            }
            this.Save();
        }

        /// <summary>
        /// JsonUtility writes only the two SerializeField lists; the static LocalPath is not
        /// serialized.
        /// </summary>
        public void Save() { File.WriteAllText(path: LocalPath, contents: JsonUtility.ToJson(this)); }

        public static AssetBundleLocalManifest Load()
        {
            string localManifestPath = LocalPath;

            return !File.Exists(localManifestPath) 
                ? new AssetBundleLocalManifest()
                : JsonUtility.FromJson<AssetBundleLocalManifest>(File.ReadAllText(localManifestPath));
        }

        /// <summary>
        /// Cleans the cache amd returns whether or not it did delete
        /// </summary>
        /// <returns><c>true</c>, if cache manifest was deleted, <c>false</c> otherwise.</returns>
        public static bool CleanCache()
        {
            // Cleans the local bundle manifest
            string localManifestPath = LocalPath;
            if (File.Exists(localManifestPath))
                File.Delete(localManifestPath);
            
            // Returns true also when no file existed. It returns false only when the file is still
            // present after the delete.
            return !File.Exists(localManifestPath);
        }
    }
}

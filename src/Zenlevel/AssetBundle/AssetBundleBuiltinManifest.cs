/*
 * A ScriptableObject asset that lists bundle names and their hash strings in two parallel arrays.
 * Initialize turns them into a name-to-Hash128 dictionary. Its body runs once and only in play
 * mode; until then HasBundle, TryGetBundleHash and GetHash find nothing. GetHash returns
 * EMPTY_HASH_128 for any name it cannot find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace Zenlevel.AssetBundle
{
    [Serializable]
    [Preserve]
    [CreateAssetMenu(menuName = "AssetBundle/Create AssetBundleBuiltinManifest", fileName = ASSET_NAME)]
    public class AssetBundleBuiltinManifest : ScriptableObject
    {
        public const string ASSET_NAME = "BuiltInManifest";
        public const string BUNDLE_NAME = "builtin_manifest";
        
        [SerializeField] private string updateOn;
        [SerializeField] private bool hasBuiltInBundles = false;
        [SerializeField] private bool hasRemoteBundles = false;
        [SerializeField] private string[] bundleNames;
        [SerializeField] private string[] bundleHashes;

        [NonSerialized] private bool initialized;
        [NonSerialized] private readonly Dictionary<string, Hash128> bundle2Hash = new Dictionary<string, Hash128>();

        public string LastUpdatedOn() { return this.updateOn; }

        public string[] BundleNames { get { return this.bundleNames; } }
        public string[] BundleHashes { get { return this.bundleHashes; } }
        public bool HasBuiltInBundles { get { return this.hasBuiltInBundles; } }
        public bool HasRemoteBundles { get { return this.hasRemoteBundles; } }

        public Hash128 GetHash(string bundleName)
        {
            Hash128 hash;
            return !this.TryGetBundleHash(bundleName, out hash) ? AssetBundleManifest.EMPTY_HASH_128 : hash;
        }

        public bool HasBundle(string bundleName) { return bundle2Hash.ContainsKey(bundleName); }

        public bool TryGetBundleHash(string bundleName, out Hash128 hash) { return bundle2Hash.TryGetValue(bundleName, out hash); }

        public void Initialize()
        {
            // Outside play mode the flag stays false, so the first call in play mode still builds
            // the map.
            if (initialized || !Application.isPlaying)
                return;

            Validate();

            // bundleHashes needs an entry at every index of bundleNames. A repeated name keeps its
            // first hash, and the later hash strings are not parsed.
            for (int i = 0; i < bundleNames.Length; ++i)
            {
                string key = bundleNames[i];
                if (!bundle2Hash.ContainsKey(key))
                    bundle2Hash[key] = Hash128.Parse(bundleHashes[i]);
            }

            initialized = true;
        }

        private void Validate() { }
    }
}

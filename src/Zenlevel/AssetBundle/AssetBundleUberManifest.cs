/*
 * A ScriptableObject asset that maps asset names to bundle names, and bundle names to their
 * AssetBundleManifest entries. Initialize fills both dictionaries once, only in play mode. The
 * asset map comes from the parallel assetName and assetBundle arrays, and the manifest map from
 * the manifests array. Before Initialize every lookup misses. GetBundleName resolves an asset name
 * and prefers a variant-specific entry whose key joins the asset name and a variant with the
 * separator character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

namespace Zenlevel.AssetBundle
{
    [Serializable]
    [Preserve]
    [CreateAssetMenu(menuName = "AssetBundle/Create AssetBundleUberManifest", fileName = ASSET_NAME)]
    public class AssetBundleUberManifest : ScriptableObject
    {
        public const string ASSET_NAME = "UberRemoteManifest";
        public const string BUNDLE_NAME = "uber_manifest";
		/// <summary>
		/// Variant-specific keys in assetName join the asset name and variant with this character,
		/// for example "hero|hd".
		/// </summary>
		private const char ASSET_NAME_VARIANT_SEPARATOR = '|';

        [SerializeField] private string updateDate;
        [SerializeField] private string manifestHash;
		[SerializeField] private string[] assetName;
		[SerializeField] private string[] assetBundle;
        [SerializeField] private AssetBundleManifest[] manifests;

        [NonSerialized] private bool initialized;
        [NonSerialized] private readonly Dictionary<string, string> asset2Bundle = new Dictionary<string, string>();
        [NonSerialized] private readonly Dictionary<string, AssetBundleManifest> bundle2Manifest = new Dictionary<string, AssetBundleManifest>();

        public string LastUpdatedDate()
        {
            return updateDate;
        }

        public string GetHash()
        {
            return manifestHash;
        }

        public AssetBundleManifest[] Manifests { get { return this.manifests; } }

        public bool HasBundle(string bundleName) { return bundle2Manifest.ContainsKey(bundleName); }

        public bool TryGetManifest(string bundleName, out AssetBundleManifest reference) { return bundle2Manifest.TryGetValue(bundleName, out reference); }
		
		public bool HasAsset(string assetName) { return this.asset2Bundle.ContainsKey(assetName); }

		/// <summary>
        /// Gets the bundle name of that asset (without variant: has to be without variant!).
		/// BundleName is ($"{bundleName}") without hash nor variant!
        /// </summary>
        /// <returns>The bundle name.</returns>
        /// <param name="assetName">Asset name.</param>
        public string GetBundleName(string assetName, string[] variants = null)
        {
			string bundleName;
			bundleName = this.asset2Bundle.TryGetValue(assetName, out bundleName) ? bundleName : null;

            if (null == variants || variants.Length <= 0)
				return bundleName;

			// Variants are tried in the order given and the first match wins. With variants
			// {"hd","sd"} and only "hero|sd" mapped, "hero" resolves to that bundle. With neither
			// mapped, it falls back to the plain entry, or to null when there is none.
			for (int i = 0; i < variants.Length; i++)
			{
				string variant = variants[i];
				string newBundleName;
				if (this.asset2Bundle.TryGetValue(string.Concat(assetName, ASSET_NAME_VARIANT_SEPARATOR, variant), out newBundleName))
					return newBundleName;
			}

			return bundleName;
        }

        public void Initialize()
        {
            if (initialized || !Application.isPlaying)
                return;

			Validate();

			for (int i = 0; i < this.assetName.Length; i++)
			{
				// Plain assignment lets a repeated asset name take the last bundle listed. The
				// manifest loop below instead keeps the first entry for each FullName. assetBundle
				// needs an entry at every index of assetName.
				this.asset2Bundle[this.assetName[i]] = this.assetBundle[i];
			}

			for (int i = 0; i < this.manifests.Length; i++)
			{
				AssetBundleManifest assetBundleManifest = this.manifests[i];
				if (!this.bundle2Manifest.ContainsKey(assetBundleManifest.FullName))
					this.bundle2Manifest[assetBundleManifest.FullName] = assetBundleManifest;
			}

            initialized = true;
        }

        private void Validate() { }
    }
}

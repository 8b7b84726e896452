using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

namespace Zenlevel.AssetBundle
{
    /// <summary>
    /// Manages the AssetBundles and offers all commonly used features to handle them.
    /// </summary>
    public static class AssetBundleManager
    {
        #region Fields and Properties

        /// <summary>
        /// Active variants, kept lower-cased and without duplicates; every change is copied to
        /// AssetBundleLoader.ActiveVariants as a new array.
        /// </summary>
        private static readonly List<string> variants = new List<string> { };

        /// <summary>
        /// The asset bundle configuration. Contains all information to locate the bundles
        /// </summary>
        public static AssetBundleConfig Config { get; private set; }

        // defines whether the server will be accessed locally or from an URl, set to Online on initialization
        public static ServerMode Mode { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Activates the given variant
        /// </summary>
        /// <param name="variant">Variant.</param>

        public static void SetVariant(string variant)
        {
            // Lower-casing makes "HD" and "hd" the same variant, so the duplicate check and the
            // later removal both match. A null variant throws here.
            variant = variant.ToLower();

            if (variants.Contains(variant))
            {
                // already set - skip
                return;
            }

            // The loader gets a fresh array snapshot, so later changes to this list do not reach
            // it until it is propagated again.
            variants.Add(variant);

            // propagate to the loader
            AssetBundleLoader.ActiveVariants = variants.ToArray();
        }

        /// <summary>
        /// Deactivates the given variant
        /// </summary>
        /// <param name="variant">Variant.</param>
        /// <param name="unloadBundles">Unloads all Bundles that are set to that variant</param>
        /// <param name="unloadAllAssets">Defines whether all loaded assets should be unloaded.</param>
        public static void UnsetVariant(string variant, bool unloadBundles, bool unloadAllAssets = true)
        {
            variant = variant.ToLower();

            // Unsetting a variant that was never set does nothing, and no bundles are unloaded.
            if (!variants.Contains(variant))
            {
                // not set - skip
                return;
            }

            // Bundles are unloaded before the variant leaves the list, so the loader still sees
            // the variant as active while it unloads them.
            if (unloadBundles)
            {
                // unload affected asset bundles
                AssetBundleLoader.UnloadBundleVariants(variant, unloadAllAssets);
            }

            variants.Remove(variant);

            // propagate to the loader
            AssetBundleLoader.ActiveVariants = variants.ToArray();
        }

        /// <summary>
        /// This method initializes the AssetBundleManager with a custom configuration and a callback for when the loader is initialized.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="finishCallback">Called when the initialization has finished.</param>
        public static void Initialize(AssetBundleConfig config, AssetBundleLoader.AssetBundleLoaderInitialization finishCallback)
        {
            // A second Initialize call is ignored, including its config and callback; Dispose must
            // run first for a new config to take effect.
            if (AssetBundleLoader.Initialized)
            {
                Debug.LogWarning("[AssetBundleManager] The Loader was already initialized what may cause unexpected behaviours.");
                return;
            }

            Config = config;

            // Mode is always Online after initialization; nothing shown here sets Local or
            // EditorOnly.
            Mode = ServerMode.Online;

            AssetBundleLoader.Initialize(config, finishCallback); 
        }

        /// <summary>
        /// Asynchronously loads a Prefab from a AssetBundle for later Instantiation.
        /// <code>LoadAssetPrefab(assetName)</code>
        /// </summary>
        /// <typeparam name="T">A GameObject / Prefab</typeparam>
        /// <param name="assetName">Asset name.</param>
        /// <param name="unloadMode">Defines whether the AssetBundle should be unloaded after loading or whether all loaded instances should be destroyed, too.</param>
        /// <returns></returns>
        public static IAssetBundleLoadAssetCallback<T> LoadAssetPrefab<T>(string assetName, BundleUnloadMode unloadMode = BundleUnloadMode.UnloadInactive) where T : UnityEngine.Object
        {
            // Only a path with a forward slash is cut down to its file name, so
            // "Prefabs/Hero.prefab" becomes "Hero". A backslash path is passed through unchanged.
            if (assetName.Contains("/"))
            {
                Debug.LogWarning(string.Format("[AssetBundleManager] Asset Name '{0}' expected but path was given. I'm fixing for you, but you should do it to avoid further problems.", assetName));
                assetName = Path.GetFileNameWithoutExtension(assetName);
            }

            var bundleName = AssetBundleLoader.GetBundleNameForAsset<T>(assetName);

            if ( string.IsNullOrEmpty(bundleName) )
            {
                Debug.LogWarning(string.Format("[AssetBundleManager] No AssetBundle found assigned to '{0}'.", assetName));
                // Returns null rather than a callback object, so callers must check for null
                // before subscribing.
                return null;
            }

            // The bundle is requested with NotUnload so it stays loaded long enough for LoadAsset
            // to read from it; the caller's unloadMode is applied only after the load call has
            // been issued.
            DownloadBundle(bundleName, true, false, true, BundleUnloadMode.NotUnload);

            var loadCall = AssetBundleLoader.LoadAsset<T>(bundleName, assetName);

            if (unloadMode != BundleUnloadMode.NotUnload)
            {
                // The unload runs straight after the asynchronous load is started, not after it
                // completes.
                UnloadBundle(bundleName, unloadMode == BundleUnloadMode.UnloadAll);
            }

            return loadCall;
        }

        /// <summary>
        /// Asynchronously loads a Prefab from a AssetBundle and hands it to the given callback.
        /// <code>LoadAssetPrefab(assetName, (name, prefab) => {...})</code>
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        /// <param name="OnLoaded">When the asset is loaded</param>
        /// <param name="unloadMode">Defines whether the AssetBundle should be unloaded after loading or whether all loaded instances should be destroyed, too.</param>
        public static IAssetBundleLoadAssetCallback<T> LoadAssetPrefab<T>(string assetName, Action<string, T> OnLoaded, BundleUnloadMode unloadMode = BundleUnloadMode.UnloadInactive) where T : UnityEngine.Object
        {
            return LoadAssetPrefab<T>(assetName, OnLoaded, null, unloadMode);
        }

        /// <summary>
        /// Asynchronously loads a Prefab from a AssetBundle and calls the given callbacks.
        /// </summary>
        /// <param name="assetName">Asset name.</param>
        /// <param name="OnLoaded">When the asset is loaded</param>
        /// <param name="OnProgress">Receives a float concerning the loading progress of the asset</param>
        /// <param name="unloadMode">Defines whether the AssetBundle should be unloaded after loading or whether all loaded instances should be destroyed, too.</param>
        public static IAssetBundleLoadAssetCallback<T> LoadAssetPrefab<T>(string assetName, Action<string, T> OnLoaded, Action<string, float> OnProgress, BundleUnloadMode unloadMode = BundleUnloadMode.UnloadInactive) where T : UnityEngine.Object
        {
            var loadCall = LoadAssetPrefab<T>(assetName, unloadMode);

            // No bundle holds the asset: the callbacks never fire, as with the plain overload.
            if (loadCall == null) { return null; }

            loadCall.OnLoaded += OnLoaded;
            if (OnProgress != null)
            {
                loadCall.OnProgress += OnProgress;
            }

            return loadCall;
        }

        /// <summary>
        /// Downloads a bundle in the background and calls the given callbacks
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="unloadMode">Defines whether the AssetBundle should be unloaded after loading or whether all loaded instances should be destroyed, too.</param>
        /// <param name="OnDownloaded">When the bundle download is completed</param>
        /// <param name="OnProgress">Receives a float concerning the amount of data downloaded so far</param>
        /// <param name="OnFailed">When the bundle download has failed</param>
        public static void DownloadBundle(string bundleName, BundleUnloadMode unloadMode, Action<AssetBundleManifest> OnDownloaded, Action<AssetBundleManifest, float> OnProgress = null, Action<AssetBundleManifest> OnFailed = null)
        {

            var operation = DownloadBundle(bundleName, true, false, true, unloadMode);

            // A null operation from the loader means no callbacks are attached and none will ever
            // fire.
            if (operation == null) { return; }

            if ( OnFailed != null )
            {
                Action<AssetBundleManifest> failedCall = null;

                // The handler removes itself on its first call, so the caller's OnFailed runs at
                // most once per operation.
                failedCall = (m) => 
                {
                    operation.OnFailed -= failedCall;
                    OnFailed(m);
                };

                operation.OnFailed += failedCall;
            }

            Action<AssetBundleManifest, float> progrCall = null;

            // Progress is forwarded only until the download completes; the completion handler
            // removes it.
            if ( OnProgress != null )
            {
                progrCall = (m, f) => OnProgress(m, f);
                operation.OnProgress += progrCall;
            }

            Action<AssetBundleManifest> downlCall = null;

            // Only completion removes the progress handler. A failure leaves progress subscribed,
            // and a completion handler that never fires stays subscribed as well.
            downlCall = (m) =>
            {
                operation.OnDownloaded -= downlCall;

                if ( OnProgress != null)
                {
                    operation.OnProgress -= progrCall;
                }

                if (OnDownloaded != null)
                {
                    OnDownloaded(m);
                }
            };

            operation.OnDownloaded += downlCall; 
        }


        /// <summary>
        /// Downloads a bundle in the background and returns a <see cref="IAssetBundleDownloadCallback"/> with callbacks you can subscribe to in order to monitor its progress.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="inForeground">Determines whether the bundle will be downloaded in the foreground.</param>
        /// <param name="force3GDownload">Allows the download to happen via mobile data.</param>
        /// <param name="autoRetry">Whether the download should be retried when it crashes.</param>
        /// <param name="unloadMode">Defines whether the AssetBundle should be unloaded after loading or whether all loaded instances should be destroyed, too.</param>
        /// <returns>An <see cref="IAssetBundleDownloadCallback"/> object with events to monitor the background process.</returns>
        public static IAssetBundleDownloadCallback DownloadBundle(string bundleName, bool inForeground = true, bool force3GDownload = false, bool autoRetry = true, BundleUnloadMode unloadMode = BundleUnloadMode.UnloadInactive)
        {
            var operation = AssetBundleLoader.LoadBundle(bundleName, inForeground, force3GDownload, autoRetry, true);

            // The unload request is issued as soon as loading starts, so with UnloadInactive or
            // UnloadAll the loader decides what to unload while the download may still be running.
            switch (unloadMode)
            {
                case BundleUnloadMode.NotUnload:
                    return operation;
                
                case BundleUnloadMode.UnloadInactive:
                    UnloadBundle(bundleName);
                    return operation;

                case BundleUnloadMode.UnloadAll:
                    UnloadBundle(bundleName, true);
                    return operation;

                default:
                    return operation;
            }
        }

        /// <summary>
        /// Each operation is registered with the group size len, so group-wide events fire only
        /// when the counts reach len. An empty list returns a group whose "All" events never fire.
        /// </summary>
        public static IAssetBundleGroupDownloadCallback DownloadBundles(List<string> bundleNames, bool inForeground = true, bool force3GDownload = false, bool autoRetry = true, bool downloadDependencies = true)
        {
            var len = bundleNames.Count;
            var tbOutput = new DownloadGroupCallbacks();

            for (int i = 0; i < len; i++)
            {
                tbOutput.Add(AssetBundleLoader.LoadBundle(bundleNames[i], inForeground, force3GDownload, autoRetry, downloadDependencies), len);
            }

            return tbOutput;
        }

        /// <summary>
        /// Stops the download of a given bundle.
        /// </summary>
        /// <param name="bundleName">The bundles file name.</param>
        /// <param name="dependencies">If dependencies should be stopped as well</param>
        public static void StopBundle(string bundleName, bool dependencies = true)
        {
            AssetBundleLoader.StopBundle(bundleName, dependencies);
        }

        /// <summary>
        /// Resumes the download of a given bundle.
        /// </summary>
        /// <param name="bundleName">The bundles file name.</param>
        /// <param name="force">Whether the download of the bundle should be forced</param>
        /// <param name="dependencies">If dependencies should be resumed as well</param>
        public static void ResumeBundle(string bundleName, bool force = false, bool dependencies = true)
        {
            AssetBundleLoader.ResumeBundle(bundleName, force, dependencies);
        }

        /// <summary>
        /// Unloads AssetBundle by its name (does not unload Assets instanced from it).
        /// </summary>
        /// <code>UnloadBundle("filename");</code> 
        /// <param name="bundleName">Bundle name.</param>
        /// <param name="unloadAllAssets">Unloads all Assets loaded from that AssetBundle also.</param>
        public static void UnloadBundle(string bundleName, bool unloadAllAssets = false)
        {
            AssetBundleLoader.UnloadBundle(bundleName, unloadAllAssets);
        }

        public static void Dispose()
        {
            Config = null;
            variants.Clear();
            AssetBundleLoader.Dispose();
        }

        /// <summary>
        /// Cleans the caching of all AssetBundles.
        /// </summary>
        public static void CleanCache()
        {
            AssetBundleLocalManifest.CleanCache();

            // The local manifest cache is cleared before Unity's cache is checked, so it is wiped
            // even when Caching is not ready.
            if (!Caching.ready)
            {
                Debug.LogWarning("[AssetBundleManager] Cannot clean Cache. Caching is not ready yet!");
            }
            else
            {
                if (Caching.CleanCache())
                {
                    Debug.Log("[AssetBundleManager] Successfully cleaned the cache.");
                    // The application quits once the cache has been cleared successfully.
                    Application.Quit();
                }
                else
                {
                    Debug.LogWarning("[AssetBundleManager] Cannot clean Cache. It' currently being used.");
                }
            }
        }


        #endregion

        /// <summary>
        /// Controls when a bundle should be unloaded when fully downloded.
        /// </summary>
        public enum BundleUnloadMode
        {
            /// <summary>
            /// When you ned to use what you're donwloading or it's a to persistent/temporary.
            /// </summary>
            NotUnload,
            /// <summary>
            /// When you ned to use what you're donwloading, but it's just temporary.
            /// </summary>
            UnloadInactive,
            /// <summary>
            /// When you don't need the Bundle anymore once you have everything loaded from that bundle.
            /// </summary>
            UnloadAll
        }

        /// <summary>
        /// Defines whether the AssetBundles should be accessed locally via the file system or remotely via a server.
        /// </summary>
        public enum ServerMode
        {
            /// <summary>
            /// Editor only mode.
            /// </summary>
            EditorOnly,
            /// <summary>
            /// Loads the .manifest and bundles from a known path (set by the AssetBundleConfig)
            /// </summary>
            Local,
            /// <summary>
            /// Loads the .manifest and bundles from a known URL (set by the AssetBundleConfig)
            /// </summary>
            Online 
        }
    }
}

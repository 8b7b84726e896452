/*
 * Drives asset bundle downloads, asset extraction from bundles, and bundle unloading from one
 * static state. A hidden GameObject that survives scene loads hosts the Update method, which steps
 * three queues each frame. Initialize must run first: it loads the builtin manifest bundle, then
 * the uber manifest through a remote, cached and builtin fallback chain, and reports the outcome
 * through its callback. Public calls such as LoadBundle, LoadAsset, StopBundle and UnloadBundle
 * resolve names through the uber manifest and then enqueue or flag a shared per-manifest download
 * reference; the real work happens in Update. Dispose clears all of this state so Initialize can
 * run again.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public class AssetBundleLoader : MonoBehaviour
    {
        public static readonly Version   VERSION = new Version(2, 3);
        /// <summary>
        /// Sentinel hash. GetBundleStorageState returns Builtin for any manifest carrying it,
        /// before any cache or manifest lookup, which is how Initialize forces the builtin manifest
        /// bundle to load from streaming assets.
        /// </summary>
        public static readonly Hash128 FORCE_BUILTIN_HASH_128 = new Hash128(1, 0, 0, 0);

        public static ILogger Logger = Debug.logger;

        public delegate void AssetBundleLoaderInitialization(bool ready);

        public enum LocalBundleStorageState {
            Unknown,
            Remote,
            Builtin,
            Cached
        }

        public enum NetworkAvailable {
            None,
            WIFI,
            MobileData,
            All
        }

        /// <summary>
        /// Replaceable reachability probe. Callers pass true where a refreshed answer is wanted;
        /// the default Unity implementation ignores the flag.
        /// </summary>
        public delegate NetworkReachability CheckNetworkReachability(bool force = false);

        /// <summary>
        /// Per-frame cap on foreground downloads that Update lets call Download(); entries beyond
        /// it wait for a later frame.
        /// </summary>
        const uint MAX_NUM_FOREGROUND_DOWNLOADS = 2; // respect max number of java thread from Unity @see: http://forum.unity3d.com/threads/maximum-number-of-threads-that-can-be-created-from-c-script.510554/

        /// <summary>
        /// Per-frame cap on background downloads; it works like the foreground cap, but with a
        /// separate counter.
        /// </summary>
        const uint MAX_NUM_BACKGROUND_DOWNLOADS = 1;

        /// <summary>
        /// Per-frame cap on asset-load ops that have a download reference and get examined in
        /// Update; later ops in the list wait for a following frame.
        /// </summary>
        const uint MAX_NUM_ASSET_LOAD_OPS       = 20;

        /// <summary>
        /// Names of bundles whose builtin or previously loaded copy no longer matches the remote
        /// hash, filled once by Setup and cleared by Dispose.
        /// </summary>
        static readonly List<string>                                              patchList  = new List<string>();

        /// <summary>
        /// Downloads that Update drives each frame; LoadBundle and ResumeBundle add to it without
        /// duplicates, and Update removes finished, failed or inactive entries.
        /// </summary>
        static readonly List<AssetBundleDownloadReference>                        bundleLoadingOps             = new List<AssetBundleDownloadReference>();
        /// <summary>
        /// Download references flagged for disposal; Update disposes each one once it is
        /// downloaded, not loading assets and has its dependencies loaded.
        /// </summary>
        static readonly List<AssetBundleDownloadReference>                        bundleUnloadingOps           = new List<AssetBundleDownloadReference>();
        static readonly List<AssetBundleAsyncLoadAsset>                           assetLoadingOps              = new List<AssetBundleAsyncLoadAsset>();

        /// <summary>
        /// One download reference per manifest, created on first request and reused afterwards, so
        /// repeated loads of a bundle share state and callbacks; entries are only dropped by
        /// Dispose.
        /// </summary>
        static readonly Dictionary<AssetBundleManifest, AssetBundleDownloadReference> bundleDownloadRef        = new Dictionary<AssetBundleManifest, AssetBundleDownloadReference>();
        /// <summary>
        /// Bundle base name mapped to the variants the uber manifest lists for it;
        /// GetVariantBundleName uses it.
        /// </summary>
        static readonly Dictionary<string, HashSet<string>>                           bundleVariants             = new Dictionary<string, HashSet<string>>();

        static AssetBundleLocalManifest                                           localManifest;

        static AssetBundleUberManifest                                            uberManifest;

        static AssetBundleBuiltinManifest                                         builtInManifest;
        static string                                                             cdnUrl;
        static AssetBundleConfig                                                  config;

        static GameObject                                                         go;

        /// <summary>
        /// Variant preference order. The first entry that a bundle offers wins, and the last entry
        /// is the fallback when none match.
        /// </summary>
        public static string[]                                                    ActiveVariants;

        public static CheckNetworkReachability                                    GetNetworkReachability = GetUnityNetworkReachability;

        public static List<string> PatchList { get { return patchList; } }
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Per-instance buffers that collect entries during a pass so that removal happens after
        /// the loop, keeping indices valid while iterating.
        /// </summary>
        readonly List<AssetBundleAsyncLoadAsset>                                  aOpTbRemoved = new List<AssetBundleAsyncLoadAsset>();

        readonly List<AssetBundleDownloadReference>                               dOpTbRemoved = new List<AssetBundleDownloadReference>();

        static NetworkReachability GetUnityNetworkReachability(bool force = false)
        {
            return Application.internetReachability;
        }

        public static bool IsAllowedToDownloadUnderMobileData
        {
            get
            {
                // A setter value of true maps to All and false maps to WIFI.
                return Config.NetworkReachability != NetworkAvailable.WIFI;
            }

            set
            {
                Config.NetworkReachability = value ? NetworkAvailable.All : NetworkAvailable.WIFI;
            }
        }

        public static bool IsAllowedToDownloadUnderAvailableNetwork
        {
            get
            {
                // not initialized yet
                if (null == config)
                {
                    return false;
                }
                // Reads the field, not the property, so that before Initialize the null check
                // above answers false instead of failing.
                switch (config.NetworkReachability)
                {
                    case NetworkAvailable.None:
                        return false;

                    case NetworkAvailable.WIFI:
                        // Under WIFI-only, downloads proceed only when the device reports local
                        // area network reachability.
                        return GetNetworkReachability() == NetworkReachability.ReachableViaLocalAreaNetwork;

                    case NetworkAvailable.MobileData:
                        return Config.NetworkReachability != NetworkAvailable.WIFI;

                    case NetworkAvailable.All:
                        return true;
                }

                return false;
            }
        }

        public static AssetBundleConfig Config
        {
            get
            {
                return config;
            }

            private set
            {
                // Rebuilds the CDN base together with the stored config, so every remote path
                // built by GetBundleFilePath reflects the latest URL, policy and platform; each
                // segment gets exactly one trailing slash.
                var stringBuilder = new StringBuilder();
                //1. CDN Path: url http://server.com/
                stringBuilder.Append(value.Url);
                stringBuilder.Append(value.Url.EndsWith("/") ? string.Empty : "/");

                //2. Url Policy: url : http://server.com/v1.2.3/
                if (!string.IsNullOrEmpty(value.UrlPolicy))
                {
                    stringBuilder.Append(value.UrlPolicy);
                    stringBuilder.Append(value.UrlPolicy.EndsWith("/") ? string.Empty : "/");
                }

                //3. Platform: http://server.com/v1.2.3/android/
                stringBuilder.Append(AssetBundleUtility.GetPlatformName());
                stringBuilder.Append("/");

                cdnUrl = stringBuilder.ToString();
                config = value;
            }
        }

        static string GetBundleFilePath(string bundleFullName, bool builtin = false)
        {
            // Builtin bundles are read from the streaming assets bundle folder; all others are
            // fetched from the CDN base set by the Config setter, which must have run first.
            return builtin ? System.IO.Path.Combine(AssetBundleUtility.GetStreamingAssetsPath(), bundleFullName) : cdnUrl + bundleFullName;
        }

        void Update()
        {
            // Counts failed downloads in this frame; post-increment means only the first one
            // forces a reachability refresh.
            int lastNetworkReachabilityValue = 0;

            dOpTbRemoved.Clear();

            int downloadInFg = 0;
            int downloadInBg = 0;

            int i = 0;
            int len;

            //
            // Downloads manager
            //
            for (; i < bundleLoadingOps.Count; i++)
            {
                var download = bundleLoadingOps[i];

                if (!download.IsActive) {
                    dOpTbRemoved.Add(download);
                    continue;
                }

                if (download.IsFailed)
                {
                    // Refreshing once lets later reachability checks in this frame see the current
                    // network state after a failure.
                    if (0 == lastNetworkReachabilityValue++)
                    {
                        GetNetworkReachability(true);
                    }
                    dOpTbRemoved.Add(download);
                    download.RaiseFailCallback();
                    continue;
                }

                // A stop request is pending until the underlying operation confirms it. Only then
                // is the callback raised, and a non-retrying download is removed. An auto-retrying
                // one stays and is restarted through the stopped branch below on a later frame.
                if (download.WasFlaggedTbStopped && !download.IsStopped)
                {
                    if (download.WasDownloadStopped()) {
                        if (!download.AutoRetry) {
                            dOpTbRemoved.Add(download);
                        }
                        download.MarkAsStoppedAndRaiseCallback();
                    }

                    continue;
                }

                // no enough tentatives to retry a download
                if (download.IsStopped || download.IsCrashed)
                {
                    // Once the configured tentatives or timeout are exhausted, the download is
                    // marked failed. Decrementing i revisits the same entry in this pass, so the
                    // IsFailed branch removes it and raises the fail callback this frame.
                    if (!download.CanRetryDownload(Config.DownloadRetryTentatives, Config.DownloadRetryTimeoutInSec)) {
                        i--;
                        download.MarkAsFailed();
                        continue;
                    }
                    download.RestartDownloadAndRaiseProgressCallbacks(download.Force3GDownload, download.LoadDependencies);
                }

                // Remote downloads need a reachable network and, unless forced over mobile data, a
                // network allowed by config. Otherwise an auto-retrying download is stopped and
                // revisited, and any other download is failed and revisited.
                if (download.StorageState == LocalBundleStorageState.Remote) {
                    var netReach = GetNetworkReachability();
                    if (netReach == NetworkReachability.NotReachable || (!IsAllowedToDownloadUnderAvailableNetwork && !download.Force3GDownload)) {
                        i--;
                        if (download.AutoRetry) {
                            download.StopDownload(autoRetry: true, stopDependencies: true);
                        } else {
                            download.MarkAsFailed();
                        }
                        continue;
                    }
                }

                // A download that is neither running nor free to start keeps waiting; if
                // scheduled, it reports zero progress so listeners see it queued.
                if (!download.IsDownloading && !download.IsFree2PerformDownloadOp)
                {
                    if (download.IsScheduled)
                    {
                        download.SetDownloadProgressAndRaiseCallbacks(0);
                    }
                    continue;
                }

                // The counter grows for every eligible download. With two foreground downloads
                // already counted, a third reaches 3, exceeds the cap of 2, and is skipped until a
                // later frame.
                if (download.DownloadInForeground)
                {
                    if (++downloadInFg > MAX_NUM_FOREGROUND_DOWNLOADS)
                    {
                        continue;
                    }

                } else if (++downloadInBg > MAX_NUM_BACKGROUND_DOWNLOADS)
                {
                    continue;
                }

                // Download returns true once the underlying operation has finished; until then the
                // entry stays in the list and keeps its concurrency slot.
                var isDone = download.Download();

                if (!isDone)
                {
                    continue;
                }

                download.ProcessDownload();

                // --downloads;
                if (download.DownloadInForeground)
                {
                    // Frees the concurrency slot, so a later download in this same pass can start.
                    --downloadInFg;
                } else
                {
                    --downloadInBg;
                }

                // has download complete?
                if (download.IsDownloaded)
                {
                    dOpTbRemoved.Add(download);
                    // Freshly fetched remote bundles are recorded in the local manifest, which
                    // GetLocallyCachedBundleHash and Setup read on later runs.
                    if (download.StorageState == LocalBundleStorageState.Remote)
                    {
                        SetAsLocallyCachedBundle(download.Manifest);
                    }
                    download.RaiseProcessCompletionCallbacks();
                    continue;
                }

                // After completion callbacks, decrementing i revisits the crashed entry, so the
                // stopped/crashed branch either restarts it or marks it failed.
                if (download.IsCrashed)
                {
                    i--;
                    download.RaiseProcessCompletionCallbacks();
                    continue;
                }

                // it has only one exit point
                i--;
                download.MarkAsFailed();
            }

            // manage pending downloads
            for (i = 0; i < dOpTbRemoved.Count; i++)
            {
                bundleLoadingOps.Remove(dOpTbRemoved[i]);
            }

            //
            // Assets manager
            //

            aOpTbRemoved.Clear();

            int numOfExtractions = 0;
            for (i = 0; i < assetLoadingOps.Count; i++)
            {
                var loadOp = assetLoadingOps[i];

                // An op with no download reference, which happens when the bundle name did not
                // resolve, is dropped at once without being stepped.
                var download = loadOp.Download;

                if (download != null)
                {
                    // has achieved the max num of parellel ones?
                    if (++numOfExtractions > MAX_NUM_ASSET_LOAD_OPS)
                    {
                        continue;
                    }

                    // needs to wait for the dependency to be resolved
                    if (!download.IsFailed && (!download.IsDownloaded || !download.AreAllDependenciesLoaded || download.IsCrashed))
                    {
                        continue;
                    }

                    // main bundle has cancelled download
                    if (download.IsFailed)
                    {
                        loadOp.Stop();
                    }

                    // pending?
                    if (!loadOp.MoveNext())
                    {
                        continue;
                    }
                }

                aOpTbRemoved.Add(loadOp);
            }

            for (i = 0, len = aOpTbRemoved.Count; i < len; i++)
            {
                assetLoadingOps.Remove(aOpTbRemoved[i]);
            }

            //
            // Unloading Manager
            //

            dOpTbRemoved.Clear();
            for (i = 0; i < bundleUnloadingOps.Count; i++)
            {
                var download = bundleUnloadingOps[i];

                // Entries whose disposal flag was cleared, or whose download failed, leave the
                // queue without being disposed.
                if (!download.IsTbDisposed || download.IsFailed)
                {
                    dOpTbRemoved.Add(download);
                    continue;
                }

                // Disposal waits until the bundle is downloaded, no assets are loading from it,
                // and its dependencies are loaded, so in-flight asset extraction is not cut off.
                if (!download.IsDownloaded || download.IsLoadingAssets || !download.AreAllDependenciesLoaded)
                {
                    continue;
                }

                bool unload = download.DisposeAndRaiseCallbacks();
                dOpTbRemoved.Add(download);
            }

            for (i = 0, len = dOpTbRemoved.Count; i < len; i++)
            {
                bundleUnloadingOps.Remove(dOpTbRemoved[i]);
            }
        }

        public static void Initialize(AssetBundleConfig config, AssetBundleLoaderInitialization callback)
        {
            // Order matters here. The config must be set before any load so the CDN URL exists,
            // and the local manifest must be loaded before LoadRemoteManifest consults cached
            // hashes.
            Initialized = false;
            Config = config;

            go = new GameObject("AssetBundleLoader", typeof(AssetBundleLoader));
            DontDestroyOnLoad(go);

            localManifest = AssetBundleLocalManifest.Load(); // loads previous knowledge of what has been loaded
            var builtmManifest  = new AssetBundleManifest("builtin_manifest", FORCE_BUILTIN_HASH_128);
            // The forced builtin hash makes this bundle load from streaming assets even though no
            // uber or builtin manifest is known yet.
            var builtinDownload = LoadBundle(builtmManifest, true, true, false, false);

            var assetOp = LoadAsset<AssetBundleBuiltinManifest>(builtinDownload, "BuiltInManifest");
            Action<string, AssetBundleBuiltinManifest> onLoad = null;
            onLoad = (name, asset) => {
                // The handler detaches itself, so a repeated event cannot start a second uber
                // manifest load.
                assetOp.OnLoaded -= onLoad;
                builtInManifest = asset;
                builtInManifest.Initialize();

                // The reachability probe decides the first source: Remote when a network is
                // reachable, otherwise Unknown, which picks the cached or builtin copy.
                LoadRemoteManifest(callback, GetNetworkReachability(true) == NetworkReachability.NotReachable ? LocalBundleStorageState.Unknown : LocalBundleStorageState.Remote);
            };

            assetOp.OnLoaded += onLoad;
            assetOp.OnFailed += (name, error) => callback(Initialized = false);
        }

        static void LoadRemoteManifest(AssetBundleLoaderInitialization callback, LocalBundleStorageState loadFrom)
        {
            AssetBundleManifest man;

            if (loadFrom == LocalBundleStorageState.Remote)
            {
                // A fresh random hash will not match a cached version, and IgnoreRemoteCheck makes
                // GetBundleStorageState answer Remote even though no uber manifest exists yet, so
                // this forces a download from the CDN.
                man = new AssetBundleManifest("uber_manifest", AssetBundleUtility.GenerateRandomHash()) { IgnoreRemoteCheck = true };
            } else {

                var hash = AssetBundleManifest.EMPTY_HASH_128;

                if (loadFrom == LocalBundleStorageState.Unknown)
                {
                    // Unknown resolves to Cached when the local manifest holds a valid hash for
                    // the uber manifest, and to Builtin otherwise. Reassigning loadFrom here also
                    // changes what the failure handler below sees.
                    hash = GetLocallyCachedBundleHash("uber_manifest");
                    loadFrom = hash.isValid ? LocalBundleStorageState.Cached : LocalBundleStorageState.Builtin;
                }

                if (loadFrom == LocalBundleStorageState.Builtin)
                {
                    hash = GetBuiltinBundleHash("uber_manifest");
                }

                man = new AssetBundleManifest("uber_manifest", hash);
            }
            var remoteDownload  = LoadBundle(man, true, true, false, false);

            Action<AssetBundleManifest> onDownloaded = null;
            Action<AssetBundleManifest> onFail       = null;

            // The success and failure handlers unsubscribe each other, so exactly one of them runs
            // per attempt.
            onDownloaded = m => {
                remoteDownload.OnDownloaded -= onDownloaded;
                remoteDownload.OnFailed -= onFail;
                LoadAsset<AssetBundleUberManifest>(remoteDownload, "UberRemoteManifest").OnLoaded += (name, asset) => {
                    uberManifest = asset;
                    uberManifest.Initialize();

                    // Setup needs both manifests loaded; the local cache record and the ready
                    // callback follow it.
                    Setup();
                    SetAsLocallyCachedBundle(man);

                    callback(Initialized = true);
                };
            };
            remoteDownload.OnDownloaded += onDownloaded;

            onFail = m => {
                remoteDownload.OnFailed -= onFail;
                remoteDownload.OnDownloaded -= onDownloaded;

                // The fallback chain is Remote, then Unknown, which resolves to Cached or Builtin,
                // then Cached (the default case), then Builtin. For example, an offline start with
                // a cached copy tries Cached, and if that fails tries Builtin, and if that fails
                // reports false.
                switch (loadFrom)
                {
                    case LocalBundleStorageState.Builtin:
                    callback(Initialized = false);
                    break;

                    case LocalBundleStorageState.Remote:
                        LoadRemoteManifest(callback, LocalBundleStorageState.Unknown);
                        break;

                    default:
                        LoadRemoteManifest(callback, LocalBundleStorageState.Builtin);
                        break;
                }
            };
            remoteDownload.OnFailed += onFail;
        }

        /// <summary>
        /// Initialized is still false while this runs, so GetVariantBundleName returns names
        /// unchanged during these lookups.
        /// </summary>
        static void Setup()
        {
            // store registered variants for current user
            for(int i=0;i<uberManifest.Manifests.Length;i++)
            {
                var manifest = uberManifest.Manifests[i];
                if (manifest.Variant == null) {
                    continue;
                }
                RegisterVariant(manifest.Name, manifest.Variant);
            }

            // A builtin bundle that resolves to Remote has a builtin copy that is no longer
            // current, so it joins the patch list.
            for (int i = 0; i < builtInManifest.BundleNames.Length; i++)
            {
                var bundleName = builtInManifest.BundleNames[i];
                var state = GetBundleStorageState(bundleName);
                if (state != LocalBundleStorageState.Remote) {
                    continue;
                }

                patchList.Add(bundleName);
            }

            // Previously loaded bundles now resolving to Remote are added as well, skipping names
            // already listed.
            for (int i = 0; i < localManifest.LoadedBundlesNames.Count; i++)
            {
                var bundleName = localManifest.LoadedBundlesNames[i];
                if (patchList.Contains(bundleName))
                {
                    continue;
                }

                var state = GetBundleStorageState(bundleName);
                if (state != LocalBundleStorageState.Remote)
                {
                    continue;
                }

                patchList.Add(bundleName);
            }
        }

        static AssetBundleDownloadReference GetDownloadReference(string simpleBundleName)
        {
            if (string.IsNullOrEmpty(simpleBundleName)) {
                return null;
            }

            var manifest = GetAssetBundleManifest(simpleBundleName);
            // Returns null for empty names and for names missing from the uber manifest.
            return manifest != null ? GetDownloadReference(manifest) : null;
        }

        public static AssetBundleManifest GetAssetBundleManifest(string simpleBundleName)
        {
            if (string.IsNullOrEmpty(simpleBundleName)) {
                return null;
            }

            AssetBundleManifest man;
            // The name is first mapped to the preferred variant, so lookups hit the
            // variant-specific entry when variants are active.
            var uberBundleName = GetVariantBundleName(simpleBundleName);
            if (null != uberManifest && uberManifest.TryGetManifest(uberBundleName, out man))
            {
                return man;
            }
            return null;
        }

        static AssetBundleDownloadReference GetDownloadReference(AssetBundleManifest manifest)
        {
            AssetBundleDownloadReference downloadRef;
            if (bundleDownloadRef.TryGetValue(manifest, out downloadRef))
            {
                return downloadRef;
            }

            // Creates and stores the reference on first use, keyed by manifest.
            return bundleDownloadRef[manifest] = downloadRef = new AssetBundleDownloadReference(manifest);
        }

        static AssetBundleDownloadReference[] GetDownloadReferences(string[] assetBundleNames)
        {
            // A null dependency list yields an empty array. Entries can be null for names the uber
            // manifest does not contain.
            if (assetBundleNames == null) {
                return new AssetBundleDownloadReference[0];
            }

            var downloads = new AssetBundleDownloadReference[assetBundleNames.Length];
            for (int i = 0; i < assetBundleNames.Length; i++)
            {
                downloads[i] = GetDownloadReference(assetBundleNames[i]);
            }
            return downloads;
        }

        static void SetAsLocallyCachedBundle(AssetBundleManifest manifest, bool cacheDependencies = false)
        {
            // Does nothing before Initialize loads the local manifest or after Dispose.
            if (localManifest == null) {
                return;
            }

            localManifest.SetBundle(manifest);

            // Both calls in this class use the default, so only the bundle itself is recorded.
            if (!cacheDependencies) {
                return;
            }

            if (manifest.Dependencies != null)
            {
                for (var i = 0; i < manifest.Dependencies.Length; i++)
                {
                    localManifest.SetBundle(GetAssetBundleManifest(manifest.Dependencies[i]));
                }
            }
        }

        static Hash128 GetLocallyCachedBundleHash(string bundleName)
        {
            Hash128 hash;
            // Returns the empty hash when no local manifest exists or the bundle was never
            // recorded.
            return localManifest == null || !localManifest.TryGetBundleHash(bundleName, out hash) ? AssetBundleManifest.EMPTY_HASH_128 : hash;
        }

        static Hash128 GetBuiltinBundleHash(string bundleName)
        {
            Hash128 hash;
            // Returns the empty hash before the builtin manifest is loaded or when the bundle is
            // not listed in it.
            return builtInManifest == null || !builtInManifest.TryGetBundleHash(bundleName, out hash) ? AssetBundleManifest.EMPTY_HASH_128 : hash;
        }

        static Hash128 GetRemoteBundleHash(string simplebundleName)
        {
            var remoteManifest = GetAssetBundleManifest(simplebundleName);
            return remoteManifest == null ? AssetBundleManifest.EMPTY_HASH_128 : remoteManifest.Hash;
        }

        static void RegisterVariant(string bundleName, string bundleVariant)
        {
            // A set per bundle collapses duplicate variant entries from the uber manifest.
            if (!bundleVariants.ContainsKey(bundleName)) {
                bundleVariants[bundleName] = new HashSet<string>();
            }
            bundleVariants[bundleName].Add(bundleVariant);
        }

        public static IAssetBundleLoadAssetCallback<T> LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            return LoadAsset<T>(GetDownloadReference(assetBundleName), assetName);
        }

        static IAssetBundleLoadAssetCallback<T> LoadAsset<T>(AssetBundleDownloadReference download, string assetName) where T : UnityEngine.Object
        {
            // The caller attaches handlers to the returned callback object; the op only advances
            // when Update calls MoveNext on a later frame.
            var assetOp   = new AssetBundleAssetCallback<T>();
            var loadOp    = new AssetBundleAsyncLoadAsset<T>(download, assetName, assetOp);

            assetLoadingOps.Add(loadOp);
            return assetOp;
        }

        public static IAssetBundleDownloadCallback StopBundle(string assetBundleName, bool dependencies = true)
        {
            var download = GetDownloadReference(assetBundleName);
            // A stop already requested is not re-issued. Stopping without auto-retry lets Update
            // drop the entry once the stop is confirmed.
            if (download.WasFlaggedTbStopped)
            {
                return download;
            }
            download.StopDownload(autoRetry: false, stopDependencies: dependencies);
            return download;
        }

        public static IAssetBundleDownloadCallback ResumeBundle(string assetBundleName, bool force3GDownload, bool dependencies = true)
        {
            var download = GetDownloadReference(assetBundleName);

            // Active downloads are returned untouched. Otherwise the download is restarted and
            // re-queued, because Update removed it when it stopped without auto-retry.
            if (download.IsDownloaded || download.IsDownloading || download.IsScheduled)
            {
                return download;
            }

            download.RestartDownloadAndRaiseProgressCallbacks(force3GDownload, restartDependencies: dependencies);
            if (!bundleLoadingOps.Contains(download))
            {
                bundleLoadingOps.Add(download);
            }

            return download;
        }

        public static string GetBundleNameForAsset<T>(string assetName)
        {
            if (null == uberManifest)
            {
                return null;
            }

            return uberManifest.GetBundleName(assetName, ActiveVariants);
        }

        public static IAssetBundleDownloadCallback LoadBundle(string simpleBundleName, bool inForeground, bool force3GDownload, bool autoRetry, bool loadDependencies)
        {
            var manifest = GetAssetBundleManifest(simpleBundleName);

            // Returns null when the uber manifest has no entry for the resolved name.
            return manifest == null ? null : LoadBundle(manifest, inForeground, force3GDownload, autoRetry, loadDependencies);
        }

        static AssetBundleDownloadReference LoadBundle(AssetBundleManifest manifest, bool inForeground, bool force3GDownload, bool autoRetry, bool loadDependencies)
        {
            var download      = GetDownloadReference(manifest);
            var refDownloads  = GetDownloadReferences(manifest.Dependencies); // AssetBundle dependencies are bundle files' names

            // if it is already active, but errored, attempts to reload it

            if (download.IsActive && !download.IsFailed)
            {
                download.ReferenceDownload(inForeground, force3GDownload, autoRetry, loadDependencies);
            } else
            {
                // Loading one variant flags other loaded variants of the same bundle name for
                // unloading.
                UnloadBundleVariants(manifest, true);

                var storageState = GetBundleStorageState(manifest);
                // An unresolvable storage state is queued and marked failed, so Update's next pass
                // removes it and raises the fail callback.
                if (storageState == LocalBundleStorageState.Unknown)
                {
                    if (!bundleLoadingOps.Contains(download))
                    {
                        bundleLoadingOps.Add(download);
                    }
                    download.MarkAsFailed();
                    return download;
                }

                AssetBundleAsyncLoadBundleOp loadOp;
                if (storageState == LocalBundleStorageState.Builtin)
                {
                    loadOp = new AssetBundleAsyncLoadBundleLocalOp(GetBundleFilePath(manifest.FullName, builtin: true));
                } else
                {
                    // Cached and Remote both use the web op with the manifest's hash and CRC;
                    // IsBundleCached checks the cache against that same hash.
                    loadOp = new AssetBundleAsyncLoadBundleFromWebOp(GetBundleFilePath(manifest.FullName), manifest.Hash, manifest.Crc);
                }

                download.ScheduleDownload(loadOp, inForeground, refDownloads, storageState, force3GDownload, autoRetry, loadDependencies);
            }

            if (!bundleLoadingOps.Contains(download))
            {
                bundleLoadingOps.Add(download);
            }

            if (!loadDependencies || refDownloads.Length == 0)
            {
                return download;
            }

            // Only direct dependencies are scheduled, each with loadDependencies false, so this
            // does not recurse further; names missing from the uber manifest are skipped.
            for (int i = 0; i < manifest.Dependencies.Length; i++)
            {
                var dependencyManifest = GetAssetBundleManifest(manifest.Dependencies[i]);
                if (dependencyManifest == null) {
                    continue;
                }

                LoadBundle(dependencyManifest, inForeground, force3GDownload, autoRetry, loadDependencies: false);
            }

            return download;
        }

        public static LocalBundleStorageState GetBundleStorageState(string simpleBundleName)
        {
            var manifest = GetAssetBundleManifest(simpleBundleName);
            return manifest == null ? LocalBundleStorageState.Unknown : GetBundleStorageState(manifest);
        }

        /// <summary>
        /// Checks run in a fixed order: the forced builtin hash, an invalid hash, a Unity cache
        /// hit, a builtin manifest hash match, then a remote hash match or IgnoreRemoteCheck;
        /// anything else is Unknown. A bundle that is both cached and builtin with equal hashes
        /// therefore reports Cached.
        /// </summary>
        public static LocalBundleStorageState GetBundleStorageState(AssetBundleManifest manifest)
        {
            if (manifest.Hash == FORCE_BUILTIN_HASH_128)
            {
                return LocalBundleStorageState.Builtin;
            }

            if (!manifest.Hash.isValid)
            {
                return LocalBundleStorageState.Unknown;
            }

            if (IsBundleCached(manifest))
            {
                return LocalBundleStorageState.Cached;
            }

            var embbedHash = GetBuiltinBundleHash(manifest.FullName);
            if (embbedHash.isValid && embbedHash == manifest.Hash)
            {
                return LocalBundleStorageState.Builtin;
            }

            var remoteHash = GetRemoteBundleHash(manifest.FullName);
            if (manifest.IgnoreRemoteCheck || (remoteHash.isValid && remoteHash == manifest.Hash))
            {
                return LocalBundleStorageState.Remote;
            }

            return LocalBundleStorageState.Unknown;
        }

        public static bool IsBundleDownloaded(string assetBundleName, bool checkDependenciesToo = true)
        {
            var download = GetDownloadReference(assetBundleName);
            return download != null && download.IsDownloaded && (checkDependenciesToo ? download.AreDependenciesLoaded() : true);
        }

        public static bool IsBundleDownloadingOrDownloaded(string assetBundleName, bool checkDependenciesToo = true)
        {
            var download = GetDownloadReference(assetBundleName);
            return download != null && download.IsDownloadingOrDownloaded && (checkDependenciesToo ? download.AreDependenciesLoaded(true) : true);
        }

        public static bool IsBundleMarkedAsBuiltin(string assetBundleName)
        {
            // True for any bundle listed in the builtin manifest with a hash other than the empty
            // one.
            return GetBuiltinBundleHash(assetBundleName) != AssetBundleManifest.EMPTY_HASH_128;
        }

        static bool IsBundleCached(AssetBundleManifest manifest)
        {
            // The Unity cache is keyed by the CDN URL plus the manifest hash, so a new hash for
            // the same bundle reports as not cached.
            return Caching.IsVersionCached(GetBundleFilePath(manifest.FullName), manifest.Hash);
        }

        public static bool IsBundleCached(string simpleBundleName)
        {
            var man = GetAssetBundleManifest(simpleBundleName);
            return man != null && IsBundleCached(man);
        }

        public static bool IsBundleStopped(string assetBundleName)
        {
            var download = GetDownloadReference(assetBundleName);
            return download != null && download.WasFlaggedTbStopped;
        }

        public static void UnloadBundle(string assetBundleName, bool unloadAllAssets)
        {
            var download = GetDownloadReference(assetBundleName);
            if (download.IsTbDisposed)
            {
                return;
            }
            // The flag makes repeat calls no-ops until Update processes the entry.
            download.MarkTbDisposed(unloadAllAssets);
            bundleUnloadingOps.Add(download);
        }

        public static void UnloadBundleVariants(string variant, bool unloadAllAssets)
        {
            // @see: http://stackoverflow.com/questions/2501149/dictionaryk-v-deletion-concurrentmodificationexception
            foreach (var kv in bundleDownloadRef)
            {
                // Flags every known reference with the given variant that is not already flagged.
                // The loop only adds to a list and never edits the dictionary, so enumeration
                // stays valid.
                if (kv.Key.Variant != variant || kv.Value.IsTbDisposed)
                {
                    continue;
                }

                kv.Value.MarkTbDisposed(unloadAllAssets);
                bundleUnloadingOps.Add(kv.Value);
            }
        }

        static void UnloadBundleVariants(AssetBundleManifest manifest, bool unloadAllAssets)
        {
            // @see: http://stackoverflow.com/questions/2501149/dictionaryk-v-deletion-concurrentmodificationexception
            foreach (var kv in bundleDownloadRef)
            {
                // Matches the same bundle name with a different variant. For example, loading
                // hero.hd flags a loaded hero.sd.
                if (kv.Value.IsTbDisposed || kv.Key.Name != manifest.Name || kv.Key.Variant == manifest.Variant)
                {
                    continue;
                }

                kv.Value.MarkTbDisposed(unloadAllAssets);
                bundleUnloadingOps.Add(kv.Value);
            }
        }

        static string GetVariantBundleName(string assetBundleName)
        {
            if (!Initialized || ActiveVariants == null || ActiveVariants.Length == 0) {
                return assetBundleName;
            }

            // user defined what variants they want to use, so we verify if the current bundle has the most fitting variant
            var bundleNoExt       = assetBundleName.IndexOf('.') != -1 ? assetBundleName.Split('.')[0] : assetBundleName;
            if (!bundleVariants.ContainsKey(bundleNoExt)) {
                return assetBundleName;
            }

            string variant        = null;
            var vOfCurrentBundle  = bundleVariants[bundleNoExt];
            // For ActiveVariants hd and sd, a bundle offering sd returns hero.sd because sd is the
            // first match. A bundle offering only ld falls through to the last entry, so it also
            // returns hero.sd.
            for (int i = 0, j = ActiveVariants.Length; i < j; i++)
            {
                var v = ActiveVariants[i];
                if (vOfCurrentBundle.Contains(v))
                {
                    variant = v;
                    break;
                }

                if (i != j - 1 || null != variant)
                {
                    continue;
                }

                variant = v;
            }

            return variant != null ? bundleNoExt + '.' + variant : bundleNoExt;
        }

        public static void Dispose()
        {
            // Every reference is disposed immediately, whatever its download or asset-loading
            // state, and its callbacks are raised.
            foreach(var kv in bundleDownloadRef)
            {
                var download = kv.Value;
                download.MarkTbDisposed(disposeAll: true);
                download.DisposeAndRaiseCallbacks();
            }

            // Destroying the host object stops Update. GetNetworkReachability and Logger keep
            // their current values across Dispose.
            Destroy(go);

            go                          = null;
            localManifest               = null;
            uberManifest                = null;
            builtInManifest             = null;

            patchList.Clear();

            bundleDownloadRef.Clear();

            bundleLoadingOps.Clear();
            bundleUnloadingOps.Clear();
            assetLoadingOps.Clear();

            bundleVariants.Clear();

            cdnUrl                      = null;
            config                      = null;
            ActiveVariants              = null;
            Initialized                 = false;
        }
    }
}

/*
 * Event contracts for asset bundle work: per-bundle download events keyed by manifest, group
 * events that add all or any summaries, and typed asset-load events keyed by a string.
 */
using System;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public interface IAssetBundleDownloadCallback
    {
        event Action<AssetBundleManifest> OnStopped;
        event Action<AssetBundleManifest> OnDisposed;
        event Action<AssetBundleManifest> OnDownloaded;
        event Action<AssetBundleManifest> OnFailed;
        /// <summary>
        /// Crash events carry a string beside the manifest, unlike plain failure events.
        /// </summary>
        event Action<AssetBundleManifest, string> OnCrashed;
        event Action<AssetBundleManifest, float> OnProgress;
    }

    /// <summary>
    /// Group callbacks inherit every per-bundle event, so one listener can watch both levels.
    /// </summary>
    public interface IAssetBundleGroupDownloadCallback : IAssetBundleDownloadCallback
    {
        event Action OnStoppedAll;
        event Action OnStoppedAny;
        event Action OnDisposedAll;
        event Action OnDownloadedAll;
        event Action OnFailedAll;
        event Action OnFailedAny;
        event Action OnCrashedAll;
        event Action<float> OnProgressAll;
    }

    /// <summary>
    /// T is limited to UnityEngine.Object types.
    /// </summary>
    public interface IAssetBundleLoadAssetCallback<T> where T : UnityEngine.Object
    {
        event Action<string, T> OnLoaded;
        event Action<string, string> OnFailed;
        event Action<string, float> OnProgress;
    }
}

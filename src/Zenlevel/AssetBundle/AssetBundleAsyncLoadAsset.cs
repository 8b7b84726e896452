/*
 * Abstract base for the asset-load operations the loader queues; it holds the bundle download
 * reference to wait on, the asset name, and a stop flag for subclasses.
 */
using System.Security.Cryptography;

using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public abstract class AssetBundleAsyncLoadAsset : AssetBundleAsyncOp
    {
        public readonly AssetBundleDownloadReference Download;

        public readonly string AssetName;

        protected bool forcedStop;

        protected AssetBundleAsyncLoadAsset(AssetBundleDownloadReference download, string assetName)
        {
            Download = download;
            AssetName = assetName;
        }
    }
}

/*
 * Holds a Unity asset's download settings: retry count and delay, the required network
 * reachability, and two URL strings.
 */
using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public class AssetBundleConfig : ScriptableObject
    {
        public uint DownloadRetryTentatives = 10;
        public uint DownloadRetryTimeoutInSec = 1;

        public AssetBundleLoader.NetworkAvailable NetworkReachability = AssetBundleLoader.NetworkAvailable.WIFI;

        public string Url = string.Empty;
        public string UrlPolicy = string.Empty;
    }
}

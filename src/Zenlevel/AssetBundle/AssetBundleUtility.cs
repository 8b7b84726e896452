using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public class AssetBundleUtility
    {
        public const string ASSET_BUNDLE_SERVER_ASSET_NAME    = "AssetBundleServer";
        public const string ASSET_BUNDLES_STREAMING_FOLDER_NAME = "StreamingAssetBundles";

        public const string RANDOM_HASH_PREFIX = "StreamingAssetBundles";

        static string PLATFORM_NAME;

        static string STREAMING_ASSETS_PATH;

        /// <summary>
        /// Cached after the first call since the combined path does not change at runtime.
        /// </summary>
        public static string GetStreamingAssetsPath()
        {
            if (STREAMING_ASSETS_PATH != null)
            {
                return STREAMING_ASSETS_PATH;
            }
            
            return STREAMING_ASSETS_PATH = Path.Combine(Application.streamingAssetsPath, ASSET_BUNDLES_STREAMING_FOLDER_NAME);
        }

        public static Hash128 GenerateRandomHash()
        {
            // A GUID string has 32 hex digits after removing dashes, enough for a full Hash128;
            // each call gives a new value.
            return Hash128.Parse(Guid.NewGuid().ToString());
        }

        public static string GetPlatformName(bool editorUseActiveBuildTarget = false)
        {
            if (PLATFORM_NAME != null)
            {
                return PLATFORM_NAME;
            }
            // Computed once and cached; editorUseActiveBuildTarget is not consulted.
            PLATFORM_NAME = GetPlatformForAssetBundles(Application.platform);
            return PLATFORM_NAME;
        }

        /// <summary>
        /// @see: https://unity3d.com/es/learn/tutorials/topics/scripting/platform-dependent-compilation?playlist=17141#
        /// @see: http://docs.unity3d.com/ScriptReference/RuntimePlatform.html
        /// @see: http://forum.unity3d.com/threads/example-platformdefaults-asset-downloaded-from-the-store-throws-a-few-errors.451274/
        /// @see: http://answers.unity3d.com/questions/1030515/what-does-the-value-of-builtassetbundlenameextensi.html
        /// 
        /// AssetBundle extensions should NOT be used to determine Asset Bundle runtime platform/variant.
        /// Platform should be stored in the AssetBundleManifest, and manifest itself read from the bundle payload.
        /// This can easily be done by using a custom Asset Bundle Build AssetBundleManifest object.
        /// 
        /// @see: http://docs.unity3d.com/ScriptReference/AssetBundleManifest.html
        /// </summary>
        /// <returns>Platform name with which the game bundles were built</returns>
        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
            }

            // Unlisted platforms (including the editor) give null, which leaves the platform
            // segment empty in the CDN URL.
            return null;
        }
    }
}

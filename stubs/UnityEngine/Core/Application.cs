// Stand-in for Unity's UnityEngine.Application, RuntimePlatform and NetworkReachability: an Android player whose folders the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string persistent = Path.Combine(AppContext.BaseDirectory, "persistent");

        /// <summary>The player's writable folder (created on use); the host or a test may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set { persistent = value; }
        }

        /// <summary>The read-only data shipped with the player; the host or a test may point it elsewhere.</summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        private static NetworkReachability? reachability;

        /// <summary>The machine's network, as a LAN; the host or a test may set another (e.g. carrier data).</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return reachability ?? (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
            }
            set { reachability = value; }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>Sends OnApplicationQuit and stops the host's loop.</summary>
        public static void Quit()
        {
            EngineLoop.SendAll("OnApplicationQuit");
            EngineLoop.quitting = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers != null) handlers(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
            reachability = null;
        }
    }
}

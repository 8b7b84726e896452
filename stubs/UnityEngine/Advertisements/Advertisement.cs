// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever ready unless a test says so; a ready ad shown plays to its end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Test-only: when set, ads are ready; off by default and after EngineLoop.Reset.</summary>
        public static bool TestAdReady;

        static Advertisement()
        {
            EngineLoop.OnReset += () => TestAdReady = false;
        }

        public static bool IsReady(string placementId = null)
        {
            return TestAdReady;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log(string.Format("Advertisement {0}: {1}", placementId, result));
            if (showOptions != null && showOptions.resultCallback != null)
            {
                EngineLoop.Post(() => showOptions.resultCallback(result));
            }
        }
    }
}

// Stand-in for Unity Analytics (UnityEngine.Analytics): events are recorded and logged, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>The stand-in's own: the custom events given so far, cleared by EngineLoop.Reset.</summary>
        public static readonly List<string> Recorded = new List<string>();

        static Analytics()
        {
            EngineLoop.OnReset += Recorded.Clear;
        }

        public static void CustomEvent(string customEventName)
        {
            Recorded.Add(customEventName);
            Debug.Log("Analytics.CustomEvent " + customEventName);
        }
    }
}

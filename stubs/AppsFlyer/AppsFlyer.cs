// Stand-in for the AppsFlyer SDK's AppsFlyer class: calls are recorded and logged, nothing is sent.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>The stand-in's own: the events tracked so far (name, values), cleared by EngineLoop.Reset.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Recorded = new List<KeyValuePair<string, Dictionary<string, string>>>();

    static AppsFlyer()
    {
        EngineLoop.OnReset += Recorded.Clear;
    }

    public static void setAppID(string appleAppID)
    {
        Debug.Log("AppsFlyer.setAppID " + appleAppID);
    }

    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer.init " + devKey);
    }

    public static void loadConversionData(string callbackObject)
    {
        Debug.Log("AppsFlyer.loadConversionData " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Recorded.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
        Debug.Log("AppsFlyer.trackRichEvent " + eventName + " " + JsonConvert.SerializeObject(eventValues));
    }
}

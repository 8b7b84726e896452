/*
 * Receives AppsFlyer SDK callbacks as a singleton; AppsFlyerConfig.Initialize passes this class's
 * name to AppsFlyer.loadConversionData. Only conversion data causes work: it is parsed, its
 * campaign and af_sub2 are stored as AID and AIP in AppsFlyerConfig, and it is tracked to
 * EventStream. Every other callback only logs.
 */
using UnityEngine;
using Net.Zenlevel;
using Zenlevel.Logging;
using Zenlevel.HOG.Tracking;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG
{
	public class AppsFlyerTrackerCallbacks: ASingleton<AppsFlyerTrackerCallbacks>
	{
		public void didReceiveConversionData(string conversionData)
		{
            HogLog.Log("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData,  LogChannel.FB);

            // JsonUtility fills only the fields the JSON contains, so missing keys leave their
            // defaults in the stored values.
            HOGEventStreamAppFlyerAttribution afAttributions = JsonUtility.FromJson<HOGEventStreamAppFlyerAttribution>(conversionData);
            // AID is persisted whole, but its getter later returns only the part before the first
            // underscore.
            Zenlevel.HOG.ASingleton<AppsFlyerConfig>.Instance.AID = afAttributions.campaign;
            Zenlevel.HOG.ASingleton<AppsFlyerConfig>.Instance.AIP = afAttributions.af_sub2;
            HogLog.Log(string.Format("AppsFlyerTrackerCallbacks:: Set AID as {0} and AIP as {1} = ", Zenlevel.HOG.ASingleton<AppsFlyerConfig>.Instance.AID, Zenlevel.HOG.ASingleton<AppsFlyerConfig>.Instance.AIP), LogChannel.FB);

            // The same parsed object is used both for the config values and as the tracked event.
            EventStream.Instance.Track(afAttributions);
        }

		/// <summary>
		/// Failures only log a warning, so the existing AID and AIP are left as they were.
		/// </summary>
		public void didReceiveConversionDataWithError(string error)
		{
            HogLog.LogWarning("AppsFlyerTrackerCallbacks:: got conversion data error = " + error, LogChannel.FB);
        }

		public void didFinishValidateReceipt(string validateResult)
		{
            HogLog.Log("AppsFlyerTrackerCallbacks:: got didFinishValidateReceipt  = " + validateResult, LogChannel.FB);
        }

		public void didFinishValidateReceiptWithError(string error)
		{
            HogLog.LogWarning("AppsFlyerTrackerCallbacks:: got idFinishValidateReceiptWithError error = " + error, LogChannel.FB);
        }

		public void onAppOpenAttribution(string validateResult)
        {
            HogLog.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult, LogChannel.FB);
        }

		public void onAppOpenAttributionFailure(string error)
        {
            HogLog.LogWarning("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error, LogChannel.FB);
        }

        public void onInAppBillingSuccess()
        {
            HogLog.Log("AppsFlyerTrackerCallbacks:: got onInAppBillingSuccess succcess", LogChannel.FB);
        }
		public void onInAppBillingFailure(string error) 
		{
            HogLog.LogWarning("AppsFlyerTrackerCallbacks:: got onInAppBillingFailure error = " + error, LogChannel.FB);
        }
	}
}

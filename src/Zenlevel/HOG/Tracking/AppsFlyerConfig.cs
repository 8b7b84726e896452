/*
 * Singleton that holds the AppsFlyer setup values from serialized fields and keeps the attribution
 * values AID and AIP in PlayerPrefs, where AppsFlyerTrackerCallbacks writes them when conversion
 * data arrives. Initialize starts the SDK once and names the callback receiver; any later call
 * logs and returns.
 */
using System;
using System.Text;
using UnityEngine;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;
namespace Zenlevel.HOG.Tracking
{
    public class AppsFlyerConfig : ASingleton<AppsFlyerConfig>, IHOGInitializable
    {

        [SerializeField] private string appsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
        [SerializeField] private string appleAppId = "YOUR_APPLE_APP_ID";
        [SerializeField] private string androidAppId = "com.example.game";
        private const string PLAYER_PROFILE_AIP_KEY = "aip";
        private const string PLAYER_PROFILE_AID_KEY = "aid";



        //AppsFlyerConfig Methods
        public bool IsInitialized { get; private set; }

        public string AID
        {
            get
            {
                // PlayerPrefs returns an empty string for a missing key, so an AID that was never
                // set reads as "0".
                string localAID = PlayerPrefs.GetString(PLAYER_PROFILE_AID_KEY);
                if (string.IsNullOrEmpty(localAID))
                {
                    return "0";

                }
                // Only the first underscore-separated part is returned: "summer_fb" reads as
                // "summer", and a value with no underscore comes back whole.
                string[] strArray = localAID.Split(new char[] {'_'});
                if (strArray.Length == 0)
                {
                    return "0";
                }
                return strArray[0];
            }
            set
            {
                PlayerPrefs.SetString(PLAYER_PROFILE_AID_KEY, value);
            }
        }

        public string AIP
        {
            get
            {
                // Unlike AID, this has no fallback and returns an empty string when unset.
                return PlayerPrefs.GetString(PLAYER_PROFILE_AIP_KEY);
            }
            set
            {
                PlayerPrefs.SetString(PLAYER_PROFILE_AIP_KEY, value);
            }
        }

        /// <summary>
        /// Initialize AppsFlyer
        /// </summary>
        public void Initialize()
        {
            // The guard stops a second init of the SDK if Initialize is called again.
            if (IsInitialized)
            {
                HogLog.LogRelease("AppsFlyer already initialized! Returning.", LogChannel.Initialization);
                return;
            }

            HogLog.LogRelease("[AppsFlyer] Initializing", LogChannel.Initialization);

            AppsFlyer.setAppID(androidAppId);
            AppsFlyer.init(appsFlyerKey);
            // The string names the receiver whose methods get the conversion results, so it must
            // match AppsFlyerTrackerCallbacks.
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
            IsInitialized = true;
        }
    }
}

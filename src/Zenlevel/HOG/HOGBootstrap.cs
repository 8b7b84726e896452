/*
 * Runs game startup as a chain of callbacks in which each step starts the next. Start sets up the
 * asset bundle system from the CDN settings, and Prepare downloads the patch bundle block, asking
 * first when the network is not allowed for downloads. The completion handler loads the config
 * prefab and then the item database. OnItemDbLoaded initializes models, configs, the listed
 * modules, localization and markup, and StartGame then opens the starting scene or the first story
 * session. A failure stops the chain with a popup or an analytics event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Settings;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Markup;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.Tracking;
using Zenlevel.Logging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.Loca;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.DialogueSystem;
using HOG.NativePopup;

namespace Zenlevel.HOG
{
    /// <summary>
    /// Concrete subclass of the generic list, so the inspector field has a non-generic type. Its
    /// entries are initialized in list order during startup.
    /// </summary>
    [System.Serializable]
    public class HOGInitializableReorderableList : global::Zenlevel.HOG.Inventory.Items.ReorderableList<HOGInitializableReorderableListEntry>
    {
    }

    [System.Serializable]
    public class HOGInitializableReorderableListEntry : global::Zenlevel.HOG.Inventory.Items.AReorderableListEntry
    {
        [SerializeField]
        private MonoBehaviour module;
        public IHOGInitializable Module
        {
            // The as cast gives null when the assigned component does not implement
            // IHOGInitializable. Startup calls Initialize on every entry without a check, so each
            // entry must hold an implementing component.
            get { return module as IHOGInitializable; }
        }
    }

    public class HOGBootstrap : ASingleton<HOGBootstrap>
    {
        #region constants
        public const string INIT_SCENE_NAME = "Init";
        #endregion constants

        #region inspector fields
        [SerializeField]
        private HOGGameConfig gameConfig;
        [SerializeField]
        private HogLogConfig logConfig;

        [Header("Modules to Initialize")]
        [SerializeField]
        private HOGInitializableReorderableList hogModules;
        #endregion inspector fields

        #region serialized properties
        [SerializeField]
        private string startingScene = "Metagame";
        #endregion serialized properties

        #region properties
        public HOGGameConfig GameConfig
        {
            get { return gameConfig; }
        }
        #endregion properties

        #region protected members
        protected override void Awake()
        {
            Analytics.CustomEvent("hb_awake");

            ASingleton<AppsFlyerConfig>.Instance.Initialize();

            base.Awake();
            logConfig.SetLoggerColors();
            logConfig.UpdateLogger();
        }
        #endregion protected members

        #region private members
        void Start()
        {
            Analytics.CustomEvent("hb_start");

            // New DOTween tweens ignore Time.timeScale by default, so they keep playing when game
            // time is scaled or paused.
            global::DG.Tweening.DOTween.defaultTimeScaleIndependent = true;

            // Deactivate timeout
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The intro video, played or skipped, reveals the splash loading when it ends.
            Signals.Get<PlayIntroVideoSignal>().Dispatch(HOGSettings.GetBool(HOGSettings.PLAY_INTRO_VIDEO, true));
            // A restored player profile reruns the scene load through RestartGame instead of the
            // startup chain.
            Signals.Get<RestorePlayerProfileSignal>().AddListener(RestartGame);

            InitAssetBundleSystem();
        }

        /// <summary>
        /// Coroutine that fetches the version file at CdnUrl + CdnUrlPolicy + '/' + the file name
        /// and logs its fields. It then goes on to InitAssetBundleSystem whether or not the request
        /// failed.
        /// </summary>
        private IEnumerator GetLatestVersion()
        {
            string versionFileURL = gameConfig.CdnUrl + gameConfig.CdnUrlPolicy + '/' + gameConfig.CdnVersionFileName;
            using (UnityWebRequest www = UnityWebRequest.Get(versionFileURL))
            {
                yield return www.Send();

                if (www.isError)
                {
                }
                else
                {
                    // Expects 13 bytes: one flag byte, then major, minor and patch as 4-byte
                    // integers in the machine's byte order. A shorter file makes the reads throw.
                    byte[] buffer = www.downloadHandler.data;

                    MemoryStream stream = new MemoryStream(buffer);
                    BinaryReader reader = new BinaryReader(stream);
                    Debug.Log("Force update > " + Convert.ToBoolean(reader.ReadByte()));
                    Debug.Log("Major > " + BitConverter.ToInt32(reader.ReadBytes(4), 0));
                    Debug.Log("Minor > " + BitConverter.ToInt32(reader.ReadBytes(4), 0));
                    Debug.Log("Patch > " + BitConverter.ToInt32(reader.ReadBytes(4), 0));

                    reader.Close();
                    stream.Close();
                }
            }
            InitAssetBundleSystem();
        }

        private void InitAssetBundleSystem()
        {
            Analytics.CustomEvent("hb_init_ab_system");
            // The frame rate is 60 fps while bundles load and download; StartGame drops it to 30.
            Application.targetFrameRate = 60;

            AssetBundleLoader.Logger = new HogLogger(LogChannel.AssetBundles);
            AssetBundleLoader.GetNetworkReachability = ASingleton<NetworkAvailabilityWatcher>.Instance.GetNetworkReachability;
            var config = ScriptableObject.CreateInstance<AssetBundleConfig>();
            config.Url = gameConfig.CdnUrl;
            config.UrlPolicy = gameConfig.CdnUrlPolicy;
            // Downloads retry five times and are set up for Wi-Fi reachability. Whether mobile
            // data may also be used is set in Prepare from the saved setting.
            config.DownloadRetryTentatives = 5;
            config.NetworkReachability = AssetBundleLoader.NetworkAvailable.WIFI;
            // Prepare runs when the bundle manager finishes initializing and receives a flag
            // saying whether it is ready.
            AssetBundleManager.Initialize(config, Prepare);
        }

        private void Prepare(bool isReady)
        {
            Analytics.CustomEvent("hb_ab_init_finished");
            // The variant is set before the ready check, so it is applied even when initialization
            // failed.
            AssetBundleManager.SetVariant("en_US");

            if (!isReady)
            {
                Analytics.CustomEvent("hb_ab_not_isready");
                // Startup ends here: no later step of the chain runs, and only the analytics event
                // records it.
                return;
            }
            AssetBundleLoader.IsAllowedToDownloadUnderMobileData = HOGSettings.GetBool("settings_3g_download", false);

            HogLog.LogRelease("AssetBundle System initialized. ", LogChannel.Initialization);
            var downloadBlock = HOGDownloadManager.RegisterBlock("patch", AssetBundleLoader.PatchList);
            // If the patch is not cached and the current network is not allowed for downloads,
            // startup waits on this popup. Its OK button, through OkOn3gDownload, is the only way
            // forward. A cached block skips the popup, since nothing has to be downloaded.
            if (!downloadBlock.IsCached && !AssetBundleLoader.IsAllowedToDownloadUnderAvailableNetwork)
            {
                Analytics.CustomEvent("hb_ab_3g_on_startup");
                global::HOG.NativePopup.NativePopupWrapper.Alert("No Wi-fi Connection", "You're not connected to Wi-Fi and a download is about to happen! Proceed?", "OK", OkOn3gDownload);
                return;
            }

            if (!downloadBlock.IsCached)
            {
                Analytics.CustomEvent("hb_ab_patch_notcached");
                HogLog.LogRelease("Downloading Patches: " + string.Join(", ", downloadBlock.GetBundlesTbDownloaded().ToArray()), LogChannel.AssetBundles);
            }
            else
            {
                HogLog.LogRelease("No patch tb downloaded!", LogChannel.AssetBundles);
            }

            downloadBlock.OnCompleted += InitialDownloadCompleted;
            downloadBlock.OnFailed += InitialPatchDownloadFailed;
            // A cached block completes at once. Completion still goes through
            // InitialDownloadCompleted, so the rest of startup runs either way.
            downloadBlock.StartDownload(inForeground: true);
        }

        /// <summary>
        /// Repeats the end of Prepare, but registers the block again and starts it with
        /// force3GDownload.
        /// </summary>
        private void OkOn3gDownload()
        {
            // The player's OK is kept as the mobile-data setting, so the downloads after the patch
            // go on too.
            HOGSettings.SetBool(HOGSettings.DOWNLOAD_3G, true);
            AssetBundleLoader.IsAllowedToDownloadUnderMobileData = true;
            var downloadBlock = HOGDownloadManager.RegisterBlock("patch", AssetBundleLoader.PatchList);
            if (!downloadBlock.IsCached)
            {
                Analytics.CustomEvent("hb_ab_patch_notcached");
                HogLog.LogRelease("Downloading Patches: " + string.Join(", ", downloadBlock.GetBundlesTbDownloaded().ToArray()), LogChannel.AssetBundles);
            }
            else
            {
                HogLog.LogRelease("No patch tb downloaded!", LogChannel.AssetBundles);
            }

            downloadBlock.OnCompleted += InitialDownloadCompleted;
            downloadBlock.OnFailed += InitialPatchDownloadFailed;
            downloadBlock.StartDownload(inForeground: true, force3GDownload: true);
        }

        /// <summary>
        /// Only shows a popup. Nothing retries, so startup stays stopped until the player restarts
        /// the game.
        /// </summary>
        void InitialPatchDownloadFailed(DownloadBlock patchBlock)
        {
            Analytics.CustomEvent("hb_initial_download_failed");
            global::HOG.NativePopup.NativePopupWrapper.Alert("Connection Issue", "Your connection is unstable. Please reset the game.", "OK");
        }

        private void InitialDownloadCompleted(DownloadBlock patchBlock)
        {
            // Unsubscribed first, so a later completion of the same block does not run startup a
            // second time.
            patchBlock.OnCompleted -= InitialDownloadCompleted;
            Analytics.CustomEvent("hb_initial_download_completed");
            HogLog.LogRelease("Major Systems initialization.", LogChannel.Initialization);

            // The config prefab is instantiated before the item database is requested, so the
            // ConfigManager object is in the scene when OnItemDbLoaded uses it. The clone is
            // renamed to the asset name, which drops Unity's (Clone) suffix.
            AssetBundleManager.LoadAssetPrefab(ConfigManager.ASSET_NAME, delegate(string name, GameObject asset)
                {
                    Instantiate(asset).name = name;
                    HogLog.LogRelease("ConfigManager instantiated. ... loading: ItemDB ", LogChannel.Initialization);
                    AssetBundleManager.LoadAssetPrefab<ItemDatabase>("ItemDatabase", OnItemDbLoaded, AssetBundleManager.BundleUnloadMode.UnloadInactive);
                }, AssetBundleManager.BundleUnloadMode.UnloadInactive);
        }

        private void OnItemDbLoaded(string name, ItemDatabase itemDB)
        {
            Analytics.CustomEvent("hb_itemdb_loaded");
            HogLog.LogRelease("ItemDatabase Loaded! Initializing modules.", LogChannel.Initialization);
            // Models and configs receive the database before the modules run, so modules can use
            // both. Modules start in list order.
            ModelManager.Instance.Initialize(itemDB);
            ConfigManager.Instance.Initialize(itemDB);

            for (int i = 0; i < hogModules.Count; ++i)
            {
                hogModules[i].Module.Initialize();
            }
            Analytics.CustomEvent("hb_modules_initialized");
            // Localization runs after the modules and reads the localization startup config and
            // the item database.
            InitializeLocalization();
            MarkupTextProcessor.Initialize();

            HogLog.LogRelease("Backgroung Downloading next chapters...", LogChannel.Initialization);
            HOGDownloadManager.SetupChapterDownloadAutomation();
            StartGame();
        }

        /// <summary>
        /// Hides all UI and reloads the starting scene with only the metagame UI. It then flushes
        /// the tutorial system and flushes and re-initializes the feature restrictions.
        /// </summary>
        public void RestartGame()
        {
            UIManager.Instance.HideAll();
            HOGSceneManager.Instance.Load(startingScene, null, new[] { new UILoaderAsyncOp(loadGameUI: false, loadMetagameUI: true) }, false, "Loader");
            Signals.Get<FlushTutorialSystemSignal>().Dispatch(true);
            RestrictionManager.Instance.Flush();
            RestrictionManager.Instance.Initialize();
        }

        private void StartGame()
        {
            Analytics.CustomEvent("hb_start_game");
            HogLog.LogRelease("Starting the game...", LogChannel.Initialization);
            
            Application.targetFrameRate = 30;
            // The frame rate drops to 30 before this check, so it applies even when startup did
            // not run from the Init scene. In that case network setup and the scene load are
            // skipped.
            if (HOGSceneManager.Instance.CurrentScene != INIT_SCENE_NAME)
            {
                return;
            }

            InitializeNetwork();

            // While story progress is still restricted, the game opens the first story session
            // instead of the starting scene.
            if (RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
            {
                StartFTUE();
            }
            else {
                // OnFirstLoad signals that the game can begin once this load completes; the
                // restart path passes no callback.
                HOGSceneManager.Instance.Load(startingScene, OnFirstLoad, new[] { new UILoaderAsyncOp(loadGameUI: false, loadMetagameUI: true) }, false );
            }
        }

        private void InitializeNetwork()
        {
            //Initialize Network Manager
            if (string.IsNullOrEmpty(ModelManager.Instance.Player.GuestId))
            {
                // A guest id is created only when none exists yet: the device id followed by a
                // random number in hex.
                byte[] randomBytes = new byte[4];
                using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    rng.GetBytes(randomBytes);
                }
                // Masking with int.MaxValue clears the sign bit, so the value runs from 0 to
                // 2147483647. It prints as uppercase hex without leading zeros, so 255 becomes FF.
                int randomValue = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
                ModelManager.Instance.Player.GuestId = UnityEngine.SystemInfo.deviceUniqueIdentifier + randomValue.ToString("X");
            }

            // An unset provider defaults to Guest before the network layer starts with the guest
            // id.
            if (ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Unknown)
            {
                ModelManager.Instance.Player.AuthenticationProvider = AuthenticationProvider.Guest;
            }

            NetworkLayerManager.Instance.Initialize(GameConfig.Server, ModelManager.Instance.Player.GuestId, ModelManager.Instance.Player.AuthenticationProvider);
        }

        private void StartFTUE()
        {
            // The first story session uses the first configured chapter, so an empty chapter list
            // makes this throw.
            int chapterId = ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items[0].ChapterId;
            StoryBeat storybeat = ConfigManager.Instance.TutorialConfig.FirstStorybeat;
            GameSessionVO gameSessionVO = new GameSessionVO(storybeat.LocationId, storybeat.SceneName, chapterId, GameModeType.None, true, storybeat.StoryFSMAssetName);
            Signals.Get<StartGameSessionSignal>().Dispatch(gameSessionVO);
        }


        void OnFirstLoad()
        {
            Signals.Get<GameReadyToBeginSignal>().Dispatch();
           
        }

        private void InitializeLocalization()
        {
            HogLog.LogRelease("Initializing Localization... ", LogChannel.Initialization);
            Zenlevel.Loca.Localization.Initialize(".pl", string.Empty);
            // The startup language is fixed to American English before any file loads.
            Zenlevel.Loca.Localization.SetLanguage(Locale.Language.English_American, false, true);

            ConfigManager.Instance.LocalizationStartupConfig.LoadAllFiles();

            // Per-item files for characters, chapters and locations load after the startup files.
            LoadLocaCategoryFiles<Character>(ItemType.Character);
            LoadLocaCategoryFiles<Chapter>(ItemType.Chapter);
            LoadLocaCategoryFiles<Location>(ItemType.Location);
        }

        private void LoadLocaCategoryFiles<T>(ItemType category) where T : Item
        {
            var items = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<T>(category);
            for (int i = 0; i < items.Count; ++i)
            {
                T item = items[i];
                if (null == item)
                {
                    continue;
                }

                string locaFilename = Utils.GetLocaFilename(item);
                // Null items are skipped, and so are items whose loca file is in no asset bundle.
                if (string.IsNullOrEmpty(AssetBundleLoader.GetBundleNameForAsset<HOGLocaAsset>(locaFilename)))
                {
                    continue;
                }

                Zenlevel.Loca.Localization.LoadFile<HOGLocaExtensionFile>(locaFilename);
            }
        }
        #endregion private members
    }

    /// <summary>
    /// Cheat menu entries: a button that clears the asset bundle cache, and read-only fields
    /// showing the game config's version and CDN settings.
    /// </summary>
    internal class HOGBootstrapCheat : CheatMenu.CheatMenu.Item
    {
        [CheatMenu.CheatMenu.Button("Clear Asset Bundle Cache")]
        public void ClearBundlecache()
        {
            AssetBundleManager.CleanCache();
        }

        [CheatMenu.CheatMenu.Textfield("Version:")]
        public string VersionLabel()
        {
            return HOGBootstrap.Instance.GameConfig.Version;
        }

        [CheatMenu.CheatMenu.Textfield("CDN URL:")]
        public string CdnUrlLabel()
        {
            return HOGBootstrap.Instance.GameConfig.CdnUrl;
        }

        [CheatMenu.CheatMenu.Textfield("CDN URL Policy:")]
        public string CdnUrlPolicyLabel()
        {
            return HOGBootstrap.Instance.GameConfig.CdnUrlPolicy;
        }
    }
}

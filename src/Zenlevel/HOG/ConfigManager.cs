/*
 * Singleton that holds the game's configuration assets and hands them out through read-only
 * properties. The assets are wired in the inspector of the prefab that startup loads from asset
 * bundles. HOGBootstrap instantiates that prefab once the patch download completes, then calls
 * Initialize with the loaded item database. That call builds GameModeScore, the one value not set
 * in the inspector. Until then GameModeScore is null, so any code reading it must run after the
 * item database has loaded. Of the public properties, only CameraMinDragEpsilon has a public
 * setter.
 */
#define UNITY_ADS

using UnityEngine;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Settings;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Markup;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.Loca;
using Zenlevel.Logging;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.GameSession;

namespace Zenlevel.HOG
{
    public class ConfigManager : ASingleton<ConfigManager>
    {
        /// <summary>
        /// Name of the prefab that HOGBootstrap loads after the patch download and instantiates
        /// under this name. The field is static but not readonly, so reassigning it changes which
        /// asset startup loads.
        /// </summary>
        public static string ASSET_NAME = "DataSingletons";

        [Header("Configs")]
        [SerializeField]
        private UI.UIConfig uiConfig;
        [SerializeField]
        private MasteryConfig masteryConfig;
        [SerializeField]
        private Config.QuestsConfig questsConfig;
        [SerializeField]
        private HOGModeConfig hogModeConfig;
        [SerializeField]
        private EnergyConfiguration energyConfig;
        [SerializeField]
        private NarrativeConfiguration narrativeConfig;
        [SerializeField]
        private TimedRewardConfig timedRewards;
        [SerializeField]
        private TimerLockCostCurveConfig defaultTimerSkipCostCurve;
        [SerializeField]
        private TimerLockCostCurveConfig chapterTimerSkipCostCurve;
        /// <summary>
        /// ScoreConfig is a plain serializable class whose points table is a Dictionary. Unity does
        /// not serialize dictionaries, so the table comes from its field initializer rather than
        /// from the inspector.
        /// </summary>
        [SerializeField]
        protected Config.ScoreConfig scoreConfig;
        [SerializeField]
        private TutorialConfig tutorialConfig;
        [SerializeField]
        private FeatureRestrictionConfig featureRestrictionConfig;
        [SerializeField]
        private LocalizationStartupConfig localizationStartupConfig;
        [SerializeField]
        private Ads.AdConfig adConfig;
        [SerializeField]
        private DebugConfig debugConfig;

        [Header("General")]
        [SerializeField]
        private float cameraMinDragEpsilon = 0.01f;

        public float CameraMinDragEpsilon
        {
            get { return cameraMinDragEpsilon; }
            // The public setter lets runtime code replace the drag threshold set in the inspector,
            // which defaults to 0.01.
            set { cameraMinDragEpsilon = value; }
        }

        public UI.UIConfig UIConfig
        {
            get { return uiConfig; }
        }

        public MasteryConfig MasteryConfig
        {
            get { return masteryConfig; }
        }

        public Config.QuestsConfig QuestsConfig
        {
            get { return questsConfig; }
        }

        public HOGModeConfig HOGModeConfig
        {
            get { return hogModeConfig; }
        }

        public EnergyConfiguration EnergyConfig
        {
            get { return energyConfig; }
        }

        public NarrativeConfiguration NarrativeConfig
        {
            get { return narrativeConfig; }
        }

        public TimedRewardConfig TimedRewards
        {
            get { return timedRewards; }
        }

        public TimerLockCostCurveConfig DefaultTimerSkipCostCurve
        {
            get { return defaultTimerSkipCostCurve; }
        }

        public TimerLockCostCurveConfig ChapterTimerSkipCostCurve
        {
            get { return chapterTimerSkipCostCurve; }
        }

        public Config.ScoreConfig ScoreConfig
        {
            get { return scoreConfig; }
        }

        public TutorialConfig TutorialConfig
        {
            get { return tutorialConfig; }
        }

        public FeatureRestrictionConfig FeatureRestrictionConfig
        {
            get { return featureRestrictionConfig; }
        }

        public LocalizationStartupConfig LocalizationStartupConfig
        {
            get { return localizationStartupConfig; }
        }

        public Ads.AdConfig AdConfig
        {
            get { return adConfig; }
        }

        public GameSession.GameModeScoreItemConfiguration GameModeScore { get; private set; }

        public DebugConfig DebugConfig { get { return debugConfig; } }

        #region methods
        /// <summary>
        /// Each call builds a new configuration from the given database and replaces any earlier
        /// one.
        /// </summary>
        public void Initialize(ItemDatabase itemDB)
        {
            GameModeScore = new GameSession.GameModeScoreItemConfiguration(itemDB);
        }
        #endregion methods
    }
}

/*
 * String ids for screens, each equal to its constant's name without the Id suffix, so ShopDialogId
 * is "ShopDialog". Comments group them into general, HOG mode, meta and notification screens.
 * Being const, the values are copied into calling code at compile time, so callers in other
 * assemblies must be rebuilt after a string changes.
 */
namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// A static class holds only these constants and can never be instantiated.
    /// </summary>
    public static class ScreenIds
    {
        public const string DialoguePanelId = "DialoguePanel";
        public const string ShopDialogId = "ShopDialog";
        public const string CharacterDialogId = "CharacterDialog";
        public const string PanelMainNaviId = "PanelMainNavi";
        public const string PanelResourcesId = "PanelResources";
        public const string ChapterSelectionDialogId = "ChapterSelectionDialog";
        public const string ChapterUnlockPopupId = "ChapterUnlockPopup";
        public const string SettingsDialogId = "SettingsDialog";
        /// <summary>
        /// The two settings ids differ only by the Old suffix, so each lookup must use the exact
        /// string.
        /// </summary>
        public const string SettingsDialogOldId = "SettingsDialogOld";
        public const string QuestListDialogId = "QuestListDialog";
        public const string QuestDetailsDialogId = "QuestDetailsDialog";
        public const string AnalysisPopupId = "AnalysisPopup";
        public const string NoEnergyPopupId = "NoEnergyPopup";
        public const string SceneSelectionDialogId = "SceneSelectionDialog";
        
        //HOG MODE DIALOG IDS
        public const string CameraOverlayPanelId = "CameraOverlayPanel";
        public const string TimerPanelId = "TimerPanel";
        public const string StoryMapDialogId = "StoryMapDialog";
        public const string HangmanHiddenObjectHudId = "HangmanHiddenObjectHud";
        public const string InspectablesOverlayPanelId = "InspectablesOverlayPanel";
        public const string PhotoCluePanelId = "PhotoCluePanel";
        public const string BoosterDialogId = "BoosterDialog";
        public const string HiddenObjectHudId = "HiddenObjectHud";
        public const string HiddenObjectScorePanelId = "HiddenObjectScorePanel";
        public const string ScrambleModeHiddenObjectsPanelId = "ScrambleModeHiddenObjectsPanel";
        public const string ReverseModeHiddenObjectsPanelId = "ReverseModeHiddenObjectsPanel";
        public const string CustomHiddenObjectListPanelId = "CustomHiddenObjectListPanel";
        public const string MemoryObjectListPanelId = "MemoryObjectListPanel";
        public const string HintPanelId = "HintPanel";
        public const string ComboPanelId = "ComboPanel";
        public const string FlyingElementsPanelId = "FlyingElementsPanel";
        public const string ObjectFamilyPanelId = "ObjectFamilyPanel";
        /// <summary>
        /// The value keeps the capital HOG prefix exactly as the constant's name spells it.
        /// </summary>
        public const string HOGResultsDialogId = "HOGResultsDialog";
        public const string TutorialOverlayPanelId = "TutorialOverlayPanel";
        public const string TooltipPanelId = "TooltipPanel";
        
        //META
        public const string TabTestDialogId = "TabTestDialog";

        //NOTIFICATION IDS
        public const string ConfirmationPopupId = "ConfirmationPopup";
        /// <summary>
        /// Every value here follows the same rule as above: the constant name minus its Id suffix.
        /// </summary>
        public const string GameNotificationPanelId = "GameNotificationPanel";
        public const string NotificationPopupDialogId = "NotificationPopupDialog";
        public const string LockPanelId = "LockPanel";
        public const string TrustPopupId = "TrustPopup";
        /// <summary>
        /// Casing matters in ordinary string comparison, so the capital SMS must be kept when
        /// matching these ids.
        /// </summary>
        public const string SMSPanelId = "SMSPanel";
        public const string SMSNotificationPanelId = "SMSNotificationPanel";
    }
}

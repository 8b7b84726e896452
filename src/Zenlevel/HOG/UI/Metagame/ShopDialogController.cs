using System.Collections;
using UnityEngine;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG;
using Net.Zenlevel;

namespace Zenlevel.HOG.UI.Metagame
{
    /// <summary>
    /// Shop dialog: opens on the requested category, blocks currency purchases while open, and
    /// resumes the game on close.
    /// </summary>
    public class ShopDialogController : ADialogScreenController<ShopDialogProperties>
    {
        #region InEditorProperties

        [SerializeField]
        RectTransform shopTabBarContainer;
        [SerializeField]
        DialogTabControlButton shopTabButtonPrefab;
        [SerializeField]
        RectTransform shopContent;

        #endregion

        #region Life cycle

        /// <summary>
        /// The tab control reports user tab clicks here, so clicks and SelectShopCategorySignal
        /// both go through SwitchToCategory.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            GetComponent<DialogTabControlsComponent>().OnChangeDelegate += HandleTabChanged;
        }

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();
            // Uses properties, so it must run after they are set rather than in Awake.
            Signals.Get<OpenShopEventSignal>().Dispatch(properties.From, properties.InitialShopCategory);
            // Restriction is keyed by ScreenId; Close lifts it with the same key, so the two calls
            // must stay paired.
            ASingleton<RestrictionManager>.Instance.RestrictFeature(RestrictableFeature.PurchaseCurrencies, ScreenId);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(ShowInitialCategory());
        }

        /// <summary>
        /// Waits one frame so the tab controls can finish their own setup before a tab is opened.
        /// </summary>
        IEnumerator ShowInitialCategory()
        {
            yield return null;
            SwitchToCategory(properties.InitialShopCategory);
        }

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<SelectShopCategorySignal>().AddListener(OnSelectShopCategory);
            Signals.Get<CloseShopDialogSignal>().AddListener(OnCloseShopDialog);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
            Signals.Get<SelectShopCategorySignal>().RemoveListener(OnSelectShopCategory);
            Signals.Get<CloseShopDialogSignal>().RemoveListener(OnCloseShopDialog);
        }

        void OnCloseShopDialog()
        {
            Close();
        }

        void OnSelectShopCategory(ShopCategory shopCategory)
        {
            SwitchToCategory(shopCategory);
        }

        #endregion

        #region Category logic

        ShopCategoryContent currentCategoryContent;

        void HandleTabChanged(DialogTabComponent dialogTabComponent)
        {
            var switchedToCategoryContent = dialogTabComponent.GetComponent<ShopCategoryContent>();
            // Tabs without a ShopCategoryContent are ignored and leave the current category
            // unchanged.
            if (switchedToCategoryContent == null)
            {
                return;
            }
            SwitchToCategory(switchedToCategoryContent.ShopCategory);
        }

        void SwitchToCategory(ShopCategory category)
        {
            // Selecting the category already shown is a no-op, which also stops OpenTab feeding
            // back through HandleTabChanged into a second switch.
            if (currentCategoryContent != null && currentCategoryContent.ShopCategory == category)
            {
                return;
            }
            // Cleared first so an unknown category ends with no current content and no tab change.
            currentCategoryContent = null;
            var tabControlsComponent = GetComponent<DialogTabControlsComponent>();
            var idx = 0;
            for (var i = 0; i < tabControlsComponent.TabsPrefabs.Length; i++)
            {
                var tabPrefab = tabControlsComponent.TabsPrefabs[i];
                // Every tab prefab is assumed to carry ShopCategoryContent; one without it throws
                // here.
                var contentComponent = tabPrefab.GetComponent<ShopCategoryContent>();
                if (contentComponent.ShopCategory == category)
                {
                    idx = i;
                    currentCategoryContent = contentComponent;
                    break;
                }
            }
            if (currentCategoryContent == null)
            {
                return;
            }
            // Tab index and content come from the same loop pass, so they always match.
            tabControlsComponent.OpenTab(idx);
            currentCategoryContent.InitiallySetScrollbar();
        }

        #endregion

        #region Close

        public override void Close()
        {
            // Unpausing follows the base close; the game is resumed only if it is actually paused.
            base.Close();
            ASingleton<RestrictionManager>.Instance.UnrestrictFeature(RestrictableFeature.PurchaseCurrencies, ScreenId);
            if (ASingleton<TimerManager>.Instance.IsGamePaused)
            {
                ASingleton<TimerManager>.Instance.Resume();
            }

            if (ASingleton<GameSessionController>.Instance.Running)
            {
                // While a session is running, the player is shown an unpause notification after
                // the shop closes.
                Signals.Get<DisplayGameNotificationSignal>().Dispatch(new GameMode.GameNotificationVO(GameMode.GameNotificationType.UnPausePlease, null));
            }
        }
        #endregion

    }
}

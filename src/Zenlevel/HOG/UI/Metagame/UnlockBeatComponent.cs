/*
 * Renders one story beat on a chapter's story map and drives its unlock flow. Setup stores the
 * unlock, beat, chapter and index, then derives the lock, thumbnail, trust widget, cost text,
 * button and visibility by comparing the chapter's Quantity with the beat index. Selection and
 * unlock arrive as global signals, registered in Awake and removed in OnDestroy. Clicks go through
 * OnThumbnailClicked and OnButtonClicked to Buy, which either purchases at once or plays
 * flying-currency animations and purchases when the first one finishes, then dispatches
 * StoryBeatUnlockSignal. A time-blocked unlock subscribes to its timer's tick and state events to
 * show a countdown.
 */
namespace Zenlevel.HOG.UI.Metagame
{
    using AssetBundle;
    using Audio;
    using Zenlevel.Logging;
    using Zenlevel.Loca;
    using DG.Tweening;
    using HOG.Inventory;
    using HOG.Inventory.Items;
    using HOG.Logging;
    using HOG.Messaging;
    using HOG.Model;
    using HOG.Profile;
    using HOG.StateMachine;
    using HOG.Timer;
    using HOG.UI.Storymap;
    using UnityEngine;
    using UnityEngine.UI;

    public class UnlockBeatComponent : MonoBehaviour, IStoryBeat
    {
        [SerializeField]
        private Transform contents;

        [SerializeField]
        private RectTransform rectToGrow;

        [SerializeField]
        private Image thumbnail;

        [SerializeField]
        private Image lockImage;

        [SerializeField]
        private Image requirementBarBg;

        [SerializeField]
        private CommonPriceButton button;

        [SerializeField]
        private Text blockerText;

        [SerializeField]
        private GameObject trustLevelWidget;

        [SerializeField]
        private Text trustLevelTextField;

        [SerializeField]
        private Image trustLevelprogressBar;

        [SerializeField]
        private CanvasGroup canvas;

        [SerializeField]
        private Sprite requirementBarGreen;

        [SerializeField]
        private Sprite requirementBarRed;

        /// <summary>
        /// Colour given to elementsToTint while the beat is hidden; Show sets them back to white.
        /// </summary>
        [SerializeField]
        private Color inactiveTint = new Color(0.5f, 0.5f, 0.5f, 1f);

        [SerializeField]
        private MaskableGraphic[] elementsToTint;

        [SerializeField]
        private LampRopeComponent lightBulb;

        /// <summary>
        /// Uniform scale applied to rectToGrow while this beat is selected; Shrink returns it to 1.
        /// </summary>
        [Range(0, 3)]
        [SerializeField]
        private float growthFactor = 1.5f;

        private Unlock unlock;

        private StoryBeat storyBeat;

        private Chapter chapter;

        /// <summary>
        /// Position of this beat within its chapter; chapter.Quantity is compared with it to class
        /// the beat as past, current or future.
        /// </summary>
        private int beatIndex;

        /// <summary>
        /// Stops SetupTimer from subscribing to the same timer twice when Setup runs again
        /// (Refresh, OnStorybeatUnlocked); cleared whenever those handlers are removed.
        /// </summary>
        private bool hasTimerRunning;

        /// <summary>
        /// True only while the latest StoryBeatSelectedSignal named this component; it decides
        /// whether a thumbnail click selects the beat or acts on it.
        /// </summary>
        private bool selected;

        public StoryBeat StoryBeat
        {
            get
            {
                return this.storyBeat;
            }
        }

        public bool BeatUnlocked
        {
            get
            {
                return this.storyBeat.IsUnlocked();
            }
        }

        /// <summary>
        /// Example: with Quantity 3, beat 3 is current until it is unlocked; after that it only
        /// BelongsToCurrent.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return this.chapter.Quantity == this.beatIndex && !this.BeatUnlocked;
            }
        }

        public bool BelongsToCurrent
        {
            get
            {
                return this.chapter.Quantity == this.beatIndex;
            }
        }

        /// <summary>
        /// Beats whose index is below the chapter's Quantity.
        /// </summary>
        public bool IsPast
        {
            get
            {
                return this.chapter.Quantity > this.beatIndex;
            }
        }

        /// <summary>
        /// Set by Hide and Show at the end of Setup; hidden beats get a "play previous" tooltip and
        /// are not selected on click.
        /// </summary>
        public bool Hidden
        {
            get;
            private set;
        }

        /// <summary>
        /// Fades the beat back in after a map drag. DOKill stops a fade still in progress so two
        /// tweens don't fight over alpha. Inactive objects are skipped.
        /// </summary>
        public void OnStopDrag()
        {
            if (!this.canvas.gameObject.activeInHierarchy)
            {
                return;
            }

            this.canvas.DOKill();
            this.canvas.DOFade(1, 0.25f);
        }

        public void OnStartDrag()
        {
            if (!this.canvas.gameObject.activeInHierarchy)
            {
                return;
            }

            this.canvas.DOKill();
            this.canvas.DOFade(0, 0.25f);
        }

        /// <summary>
        /// Registered in Awake rather than OnEnable, so the beat keeps reacting to selection and
        /// unlock while disabled, until OnDestroy removes the listeners.
        /// </summary>
        private void Awake()
        {
            Signals.Get<StoryBeatSelectedSignal>().AddListener(this.OnStoryBeatSelected);
            Signals.Get<StoryBeatUnlockedSignal>().AddListener(this.OnStorybeatUnlocked);
        }

        /// <summary>
        /// Every beat receives every selection. Each compares the sender with itself, so the chosen
        /// one grows and all others shrink. The button is shown only on the selected beat when it
        /// is also the current one.
        /// </summary>
        private void OnStoryBeatSelected(IStoryBeat storyBeatComponent)
        {
            this.selected = storyBeatComponent.Equals(this);
            if (this.selected)
            {
                this.Grow();
            }
            else
            {
                this.Shrink();
            }

            this.UpdateButton(this.IsCurrent && this.selected);
        }

        public void Grow(bool animate = true)
        {
            // The sound plays even when scaling without animation.
            HOGAudioManager.Instance.PlayEvent("event:/ui/ui_map_start_scene");
            if (animate)
            {
                this.rectToGrow.DOScale(this.growthFactor, 0.25f);
            }
            else
            {
                this.rectToGrow.localScale = new Vector3(this.growthFactor, this.growthFactor, this.growthFactor);
            }
        }

        public void Shrink(bool animate = true)
        {
            if (animate)
            {
                this.rectToGrow.DOScale(Vector3.one, 0.25f);
            }
            else
            {
                this.rectToGrow.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// A time-blocked unlock buys directly only once its timer is done. Otherwise it opens
        /// AnalysisPopup with OnUnlockBought as the callback and centres the map on this beat. Any
        /// other unlock tries Buy, and if that is refused the player is sent to the Quests screen.
        /// </summary>
        public void OnButtonClicked()
        {
            if (this.unlock.HasTimeBlock)
            {
                if (this.unlock.Timer != null && this.unlock.Timer.IsDone)
                {
                    this.Buy();
                }
                else
                {
                    UIManager.Instance.OpenDialog<UnlockDialogProperties>("AnalysisPopup", new UnlockDialogProperties(this.unlock, this.OnUnlockBought));
                    Signals.Get<CenterOnBeatIndexSignal>().Dispatch(this.beatIndex, 0.5f);
                }

                return;
            }

            if (!this.Buy())
            {
                Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Quests);
            }
        }

        /// <summary>
        /// Callback from the analysis dialog: reloads state from the model, reselects this beat
        /// without centring and plays the unlock state machine.
        /// </summary>
        private void OnUnlockBought()
        {
            this.Refresh();
            Signals.Get<SelectStorybeatSignal>().Dispatch(this.beatIndex, false);
            this.PlayFSM();
        }

        /// <summary>
        /// Returns false and changes nothing when CanPurchase fails. With costs, one flying element
        /// is animated per cost and the actual Purchase waits for OnResourceAnimationFinished.
        /// Without costs, it purchases immediately and announces the unlock at once.
        /// </summary>
        private bool Buy()
        {
            if (!this.unlock.CanPurchase())
            {
                return false;
            }

            if (this.unlock.Costs.Count > 0)
            {
                for (var i = 0; i < this.unlock.Costs.Count; i++)
                {
                    var flyingElementVo = new FlyingElementVO();
                    ModelManager.Instance.ItemDatabase.TryGetItemById(this.unlock.Costs[i].Item, out flyingElementVo.Item);
                    flyingElementVo.AmountDelta = this.unlock.Costs[i].Value;
                    flyingElementVo.Destination = this.thumbnail.transform as RectTransform;
                    flyingElementVo.PingWhenFinished = true;

                    // only call completion stuff once
                    if (i == 0)
                    {
                        flyingElementVo.ElementFinishedAnimating = this.OnResourceAnimationFinished;
                        Signals.Get<BlockSignal>().Dispatch(false);
                    }

                    // Wallet items also pass their currency type along with the flying element.
                    var wallet = flyingElementVo.Item as Wallet;
                    if (wallet != null)
                    {
                        flyingElementVo.Currency = wallet.CurrencyType;
                    }

                    Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(flyingElementVo);
                }
            }
            else
            {
                this.unlock.Purchase();
            }

            // After buying, the timer is detached and removed from TimerManager, so no later tick
            // overwrites the button text.
            if (null != this.unlock && this.unlock.Timer != null)
            {
                this.unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
                this.unlock.Timer.OnTick -= this.TimerOnOnTick;
                this.hasTimerRunning = false;
                TimerManager.Instance.RemoveTimer(this.unlock.Id);
            }

            if (this.unlock.Costs.Count > 0)
            {
                // Disables the button while the currency animation runs, so the beat can't be
                // bought a second time before Purchase happens.
                this.button.GetComponent<Button>().interactable = false;
            }
            else
            {
                // if there are no costs we can unlock right now.
                Signals.Get<StoryBeatUnlockSignal>().Dispatch(this.storyBeat);
            }

            return true;
        }

        /// <summary>
        /// Broadcast to every beat, so any signal for another beat is ignored. For this beat it
        /// dispatches UnblockSignal and the unlock announcement, rebuilds the display from the new
        /// state, reselects the beat and plays its state machine.
        /// </summary>
        private void OnStorybeatUnlocked(IStoryBeat storyBeat)
        {
            if (storyBeat.StoryBeat != this.storyBeat)
            {
                return;
            }

            Signals.Get<UnblockSignal>().Dispatch();
            Signals.Get<OnStorybeatUnlocked>().Dispatch(this.unlock);
            this.Setup(this.unlock, this.storyBeat, this.chapter, this.beatIndex);
            Signals.Get<SelectStorybeatSignal>().Dispatch(this.beatIndex, false);
            this.PlayFSM();
        }


        /// <summary>
        /// Beats without an UnlockFSMAssetName skip this. Otherwise the prefab is loaded from an
        /// asset bundle, instantiated and its StateMachineComponent initialized, with a warning if
        /// the prefab has none.
        /// </summary>
        private void PlayFSM()
        {
            if (!string.IsNullOrEmpty(this.storyBeat.UnlockFSMAssetName))
            {
                AssetBundleManager.LoadAssetPrefab<GameObject>(this.storyBeat.UnlockFSMAssetName, (name, stateMachinePrefab) =>
                {
                    var stateMachineHandler = Instantiate(stateMachinePrefab).GetComponent<StateMachineComponent>();
                    if (stateMachineHandler != null)
                    {
                        stateMachineHandler.Initialize();
                    }
                    else
                    {
                        HogLog.LogWarning("[UnlockBeatComponent] Could not instantiate unlock FSM!", LogChannel.Gameplay);
                    }
                }, AssetBundleManager.BundleUnloadMode.UnloadInactive);
            }
        }

        /// <summary>
        /// The purchase actually happens here, after the first cost's animation ends.
        /// StoryBeatUnlockSignal is dispatched whether or not Purchase succeeds.
        /// </summary>
        private void OnResourceAnimationFinished(FlyingElementVO flyingElementVo)
        {
            if (!this.unlock.Purchase())
            {
                Debug.LogError("Something very bad happened, user does not have money for this transaction");
            }

            Signals.Get<StoryBeatUnlockSignal>().Dispatch(this.storyBeat);
        }

        private void OnDestroy()
        {
            Signals.Get<StoryBeatSelectedSignal>().RemoveListener(this.OnStoryBeatSelected);
            Signals.Get<StoryBeatUnlockedSignal>().RemoveListener(this.OnStorybeatUnlocked);
            // Timer handlers are removed as well, so a running timer no longer calls into this
            // destroyed component.
            if (null == this.unlock || this.unlock.Timer == null)
            {
                return;
            }

            this.unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
            this.unlock.Timer.OnTick -= this.TimerOnOnTick;
        }

        /// <summary>
        /// The first click selects the beat and centres the map on it. A click on the selected
        /// current, still locked beat acts like the button. Any other click shows a tooltip, and
        /// unlocked or visible locked beats are also reselected.
        /// </summary>
        public void OnThumbnailClicked()
        {
            if (!this.selected)
            {
                Signals.Get<CenterOnBeatIndexSignal>().Dispatch(this.beatIndex, 0.5f);
                Signals.Get<StoryBeatSelectedSignal>().Dispatch(this);
            }
            else
            {
                if (this.IsCurrent && !this.storyBeat.IsUnlocked())
                {
                    this.OnButtonClicked();
                }
                else
                {
                    var tooltipVo = new TooltipVO
                    {
                        Transform = this.transform,
                        Animate = true,
                        AutoHideDelay = 3
                    };

                    if (this.storyBeat.IsUnlocked())
                    {
                        tooltipVo.HeaderTextLocaId = Localization.GetLocaText("unlock.beat.tooltip.header.delivered");
                        tooltipVo.BodyTextLocaId = this.unlock.GetLocaId();
                        Signals.Get<StoryBeatSelectedSignal>().Dispatch(this);
                    }
                    else
                    {
                        if (!this.Hidden)
                        {
                            tooltipVo.HeaderTextLocaId = Localization.GetLocaText("unlock.beat.tooltip.header.locked");
                            tooltipVo.BodyTextLocaId = this.unlock.GetLocaId("locked");
                            Signals.Get<StoryBeatSelectedSignal>().Dispatch(this);
                        }
                        else
                        {
                            tooltipVo.HeaderTextLocaId = Localization.GetLocaText("unlock.beat.tooltip.header.locked");
                            tooltipVo.BodyTextLocaId = Localization.GetLocaText("unlock.beat.tooltip.play.previous");
                        }
                    }

                    // Clears any open tooltips first, so only this beat's tooltip is on screen.
                    Signals.Get<DismissAllTooltipsSignal>().Dispatch(true);
                    Signals.Get<DisplayTooltipSignal>().Dispatch(tooltipVo);
                }
            }
        }

        /// <summary>
        /// Puts the light bulb back at its anchored origin and clears its rotation each time the
        /// beat is enabled.
        /// </summary>
        private void OnEnable()
        {
            this.lightBulb.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            this.lightBulb.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Reloads unlock and chapter before rebuilding, so Quantity, timer and cost state are
        /// current.
        /// </summary>
        public void Refresh()
        {
            this.RefreshItems();
            this.Setup(this.unlock, this.storyBeat, this.chapter, this.beatIndex);
        }

        private void RefreshItems()
        {
            // Replaces the cached objects with the player's copies of the same ids.
            ModelManager.Instance.Player.TryGetItem(this.unlock.Id, out this.unlock);
            ModelManager.Instance.Player.TryGetItem(this.chapter.Id, out this.chapter);
        }

        public void Rotate(float degrees)
        {
            // Rotates only the contents transform, around the z axis.
            this.contents.Rotate(Vector3.forward, degrees);
        }

        public void Setup(Unlock unlock, StoryBeat storyBeat, Chapter chapter, int beatIndex)
        {
            this.unlock = unlock;
            this.storyBeat = storyBeat;
            this.chapter = chapter;
            this.beatIndex = beatIndex;

            // Widgets are reset first because Setup runs again on refresh and unlock; each pass
            // below switches on only what applies.
            this.trustLevelWidget.SetActive(false);
            this.blockerText.text = string.Empty;
            this.blockerText.transform.parent.gameObject.SetActive(false);
            this.trustLevelTextField.transform.parent.gameObject.SetActive(false);

            // The lock shows only on future beats, that is, beats that are neither past nor belong
            // to the current index.
            this.lockImage.gameObject.SetActive(!(this.IsPast || this.IsCurrent || this.BelongsToCurrent));

            if (this.unlock.Timer != null && !this.hasTimerRunning)
            {
                this.SetupTimer();
            }

            // The last writer wins: prerequisites first, then costs, then CustomSpriteName. E.g. a
            // trust prerequisite plus one coin cost shows the coin icon unless a custom sprite is
            // set.
            string iconName = string.Empty;

            // pass 1 - look for trustlevels
            for (int i = 0; i < this.unlock.PreRequisites.Items.Count; ++i)
            {
                Item item = null;
                // Prerequisites missing from the player's items are skipped and add no icon.
                if (!ModelManager.Instance.Player.TryGetItem(this.unlock.PreRequisites[i].Item, out item))
                {
                    continue;
                }

                switch (item.Type)
                {
                    case ItemType.TrustLevel:
                        {
                            TrustLevel trustLevel = item as TrustLevel;
                            iconName = trustLevel.GetCharacter().GetSpriteName("icon");

                            float level = trustLevel.GetCharacter().CalculateTrustLevel();
                            this.trustLevelTextField.text = Mathf.Floor(level).ToString();
                            this.trustLevelTextField.transform.parent.gameObject.SetActive(true);
                            // Same split as the displayed level: 4.75 shows "4" with fill 0.75,
                            // and whole levels leave the bar empty.
                            this.trustLevelprogressBar.fillAmount = level - (int)level;
                            this.trustLevelWidget.SetActive(true);
                            break;
                        }

                    default:
                        iconName = item.GetSpriteName("icon");
                        break;
                }
            }

            // pass 2 - look for cost items
            for (int i = 0; i < this.unlock.Costs.Items.Count; ++i)
            {
                Item item = null;
                // Cost items are looked up in the item database, not the player's items. With
                // several costs, the text and icon come from the last one found.
                if (ModelManager.Instance.ItemDatabase.TryGetItemById(this.unlock.Costs[i].Item, out item))
                {
                    iconName = item.GetSpriteName("icon");
                    this.blockerText.text = this.unlock.Costs.Items[i].Value.ToString();
                    this.blockerText.transform.parent.gameObject.SetActive(true);
                }
            }

            if (!string.IsNullOrEmpty(this.unlock.CustomSpriteName))
            {
                iconName = this.unlock.GetSpriteName();
            }

            SpriteProviderUtils.LoadSprite(this.thumbnail, iconName);

            this.UpdateButton(this.IsCurrent);

            // Lights are on for past and current beats; the second flag is set only for the
            // current, still locked one.
            this.lightBulb.SetLights(this.IsCurrent || this.IsPast || this.BelongsToCurrent, this.IsCurrent);

            // Runs last, so Hide's UpdateButton(false) overrides the earlier call for future
            // beats.
            if (this.IsPast || this.IsCurrent || this.BelongsToCurrent)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Picks the label by priority: time block, then HasPrerequisites false, then HasCosts
        /// false, then a plain unlock. Each label uses a beat-specific loca key when one exists,
        /// else a global fallback. The bar is red in all cases but the last.
        /// </summary>
        private void UpdateButton(bool active)
        {
            this.button.gameObject.SetActive(active);
            Sprite sprite = this.requirementBarGreen;
            if (this.unlock.HasTimeBlock)
            {
                if (this.unlock.Timer == null)
                {
                    this.button.Setup(true, Localization.HasKey(this.unlock.GetLocaId("start")) ? Localization.GetLocaText(this.unlock.GetLocaId("start")) : Localization.GetLocaText("analysis.start"));
                }
                else
                {
                    // A running timer shows its countdown through the tick handler instead of a
                    // fixed label.
                    if (!this.unlock.Timer.IsDone)
                    {
                        this.TimerOnOnTick(this.unlock.Timer);
                    }
                    else
                    {
                        this.button.Setup(true, Localization.HasKey(this.unlock.GetLocaId("complete")) ? Localization.GetLocaText(this.unlock.GetLocaId("complete")) : Localization.GetLocaText("analysis.complete"));
                    }
                }

                sprite = this.requirementBarRed;
            }
            else if (!this.unlock.HasPrerequisites())
            {
                this.button.Setup(true, Localization.HasKey(this.unlock.GetLocaId("requires")) ? Localization.GetLocaText(this.unlock.GetLocaId("requires")) : Localization.GetLocaText("ui.global.requires"), this.unlock.PreRequisites);
                sprite = this.requirementBarRed;
            }
            else if (!this.unlock.HasCosts())
            {
                this.button.Setup(true, Localization.HasKey(this.unlock.GetLocaId("unlock")) ? Localization.GetLocaText(this.unlock.GetLocaId("unlock")) : Localization.GetLocaText("ui.global.unlock"), this.unlock.Costs, Unlock.GetUnlockSpriteName);
                sprite = this.requirementBarRed;
            }
            else
            {
                this.button.Setup(true, Localization.HasKey(this.unlock.GetLocaId("unlock")) ? Localization.GetLocaText(this.unlock.GetLocaId("unlock")) : Localization.GetLocaText("ui.global.unlock"), this.unlock.Costs, Unlock.GetUnlockSpriteName);
            }

            this.requirementBarBg.sprite = sprite;
        }

        /// <summary>
        /// Draws the current countdown and state at once instead of waiting for the first tick,
        /// then subscribes for later updates.
        /// </summary>
        private void SetupTimer()
        {
            this.button.SetCostVisibility(false);
            this.TimerOnOnTick(this.unlock.Timer);
            this.TimerOnOnStateChanging(this.unlock.Timer);
            this.unlock.Timer.OnStateChanging += this.TimerOnOnStateChanging;
            this.unlock.Timer.OnTick += this.TimerOnOnTick;
            this.hasTimerRunning = true;
        }

        /// <summary>
        /// Non-finished states are ignored. When the timer finishes, its handlers are removed. A
        /// chapter-type timer then buys the beat automatically; other types only switch the button
        /// to its "complete" label.
        /// </summary>
        private void TimerOnOnStateChanging(Timer timer)
        {
            if (!timer.IsDone)
            {
                return;
            }

            this.unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
            this.unlock.Timer.OnTick -= this.TimerOnOnTick;
            this.hasTimerRunning = false;

            if (this.unlock.UnlockTimerType == UnlockTimerType.Chapter)
            {
                this.Buy();
            }
            else
            {
                this.UpdateButton(true);
            }
        }

        private void TimerOnOnTick(Timer timer)
        {
            // Example: 1 h 5 min 9 s remaining shows "01 : 05 : 09".
            this.button.SetText(string.Format("{0:00} : {1:00} : {2:00}", timer.TimeRemaining.Hours, timer.TimeRemaining.Minutes, timer.TimeRemaining.Seconds));
        }

        /// <summary>
        /// Turns the beat into an unlit, tinted placeholder with no button, thumbnail, cost or
        /// trust widgets, and marks it Hidden.
        /// </summary>
        private void Hide()
        {
            this.lightBulb.SetLights(false, false);
            this.SetActiveTint(false);
            this.UpdateButton(false);
            this.trustLevelTextField.transform.parent.gameObject.SetActive(false);
            this.trustLevelprogressBar.gameObject.SetActive(false);
            this.thumbnail.gameObject.SetActive(false);
            this.blockerText.transform.parent.gameObject.SetActive(false);
            this.Hidden = true;
        }

        private void Show()
        {
            this.SetActiveTint(true);
            // The trust widgets are shown only when the unlock has prerequisites.
            this.trustLevelprogressBar.gameObject.SetActive(this.unlock.PreRequisites.Count > 0);
            this.trustLevelTextField.transform.parent.gameObject.SetActive(this.unlock.PreRequisites.Count > 0);
            this.thumbnail.gameObject.SetActive(true);
            this.Hidden = false;
        }

        private void SetActiveTint(bool isActive)
        {
            for (int i = 0; i < this.elementsToTint.Length; ++i)
            {
                // Active elements get white, which leaves their sprite colours as they are;
                // inactive ones get inactiveTint.
                this.elementsToTint[i].color = isActive ? Color.white : this.inactiveTint;
            }
        }
    }
}

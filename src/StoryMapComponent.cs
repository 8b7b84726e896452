/*
 * Drives one story beat node on a chapter's story map. Setup stores the chapter, index and beat
 * and looks up the unlock and location items. SetupState then picks a StorybeatState by comparing
 * the index with the player's inventory value for the chapter, and SetScreenState shows the
 * matching footer controls. A click on an unselected node only dispatches a selection signal; a
 * click on a selected node plays, replays or works the blocker. Timer blockers subscribe to the
 * unlock timer's events once, guarded by hasSetupTimer, and Dispose removes those handlers and the
 * tutorial registry entry.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;


public class StoryMapComponent : AStateBasedElement<StoryMapComponentStateConfigEntry, StorybeatState>, IStoryMapComponent
{
    #region Editor fields

    [Header("Main and Common Content")]

    [SerializeField]
    private RectTransform contents;

    [SerializeField]
    private CanvasGroup footerCanvasGroup;

    [SerializeField]
    private Zenlevel.HOG.TutorialSystem.UIRegistryComponent uiRegistryComponent;

    [SerializeField]
    private Image sceneImage;

    [SerializeField]
    private Material unlockMaterial;

    // Buttons
    [Header("Buttons")]

    [SerializeField]
    private CommonPriceButton priceCommonButton;

    [SerializeField]
    private CommonPriceButton playEnergyButton;

    [SerializeField]
    private CommonPriceButton commonButton;

    [SerializeField]
    private CommonPriceButton smallPayButton;

    [SerializeField]
    private Button smallVideoButton;

    [SerializeField]
    private RectTransform playEnergyCostIcon;


    // Unlock
    [Header("Unlock")]

    [SerializeField]
    private Text timerLabel;

    [SerializeField]
    private Image unlockIcon;
    [SerializeField]
    private Image unlockProgress;

    [SerializeField]
    private RectTransform trustLabelContainer;
    [SerializeField]
    private Text trustLevelText;

    [SerializeField]
    private VideoAdTimerComponent videoAdTimer;


    // Icons
    [Header("Icons")]

    [SerializeField]
    private Sprite timeLockIcon;

    [SerializeField]
    private Sprite coinLockIcon;

    #endregion


    #region Serialized fields

    /// <summary>
    /// Scale the contents tween to when the node is not selected; a selected node tweens to
    /// Vector3.one.
    /// </summary>
    [SerializeField]
    private Vector3 scaleWhenUnselected = new Vector3(0.75f, 0.75f, 0.75f);

    [SerializeField]
    private float scaleAnimDuration = 0.25f;

    #endregion


    #region Fields

    /// <summary>
    /// Position of this beat within its chapter, compared against the player's chapter inventory
    /// value to choose the state.
    /// </summary>
    protected int indexInStorymap;
    protected StoryBeat storyBeat;
    protected Chapter chapter;
    /// <summary>
    /// Item found by storyBeat.UnlockedByItemId; every blocker path and both timer handlers read
    /// it.
    /// </summary>
    protected Unlock unlock;
    /// <summary>
    /// Filled only as the out value of IsTrustLevelUnlock in SetupState, and read by
    /// SetupTrustBlocker.
    /// </summary>
    protected TrustLevel trustLevel;
    protected Location location;

    protected bool currentlySelected;

    /// <summary>
    /// Assigned at the end of SetScreenState. AnimateUnlock calls SetState directly, so this keeps
    /// its old value until SetupState runs after the fade.
    /// </summary>
    protected StorybeatState currentStoryBeatState;

    /// <summary>
    /// True while the tick and state handlers are attached to unlock.Timer, so RegisterTimer cannot
    /// attach them twice.
    /// </summary>
    protected bool hasSetupTimer;

    #endregion


    #region UI Registry

    /// <summary>
    /// Index the tutorial element id was last registered for. -1 means nothing is registered, and
    /// Dispose resets it so the next Setup registers again.
    /// </summary>
    protected int uiRegistryIndexCache = -1;

    #endregion


    #region Properties

    public int IndexInStorymap { get { return indexInStorymap; } }

    /// <summary>
    /// The setter reruns OnStoryBeatSelected even when the value is unchanged, so it reapplies the
    /// scale and footer visibility every time.
    /// </summary>
    public bool Selected
    {
        get { return currentlySelected; }
        set
        {
            currentlySelected = value;
            OnStoryBeatSelected();
        }
    }

    public RectTransform RectTransform
    {
        // Looked up with GetComponent on each access rather than cached.
        get { return GetComponent<RectTransform>(); }
    }

    #endregion


    #region Methods


    public bool IsUnlocked()
    {
        return storyBeat.IsUnlocked();
    }

    /// <summary>
    /// Works in two steps: the first click only announces the selection, and a later click while
    /// selected acts on the current state. In None the click does nothing.
    /// </summary>
    public void ClickStorybeat()
    {
        if (!currentlySelected)
        {
            Signals.Get<StorymapComponentSelectedSignal>().Dispatch(this);
        }
        else
        {
            switch (currentStoryBeatState)
            {
                case StorybeatState.None:
                    break;

                case StorybeatState.Play:
                case StorybeatState.Replay:
                    Play();
                    break;

                case StorybeatState.PurchaseBlocker:
                case StorybeatState.TrustBlocker:
                case StorybeatState.TimerBlocker:
                    HandleBlockerClick();
                    break;
            }
        }
    }

    /// <summary>
    /// The replay flag is true only in the Replay state. The scene image is passed as the trigger
    /// element of the session.
    /// </summary>
    protected virtual void Play()
    {
        var gameSessionVO = new GameSessionVO(
            storyBeat.LocationId,
            storyBeat.SceneName,
            chapter.Id,
            GameModeType.None,
            true,
            storyBeat.StoryFSMAssetName,
            currentStoryBeatState == StorybeatState.Replay
        );
        gameSessionVO.TriggerUIElement = sceneImage.rectTransform;
        Signals.Get<StartGameSessionSignal>().Dispatch(gameSessionVO);
    }

    /// <summary>
    /// Shows the video button only when a timer-discount ad is ready. Otherwise it forces the pay
    /// button visible, and it shows the pay button's text only when no ad can be shown.
    /// </summary>
    private void CheckAds()
    {
        var canDisplayAd = Zenlevel.HOG.ASingleton<AdManager>.Instance.AdReadyToBeDisplayed(AdFeature.TimerDiscount);
        videoAdTimer.Setup(Zenlevel.HOG.ASingleton<AdManager>.Instance.AdTokenItem, false, !Advertisement.IsReady(), "chapter.blocker.no.ads.available");
        smallVideoButton.gameObject.SetActive(canDisplayAd);

        if (!canDisplayAd)
        {
            smallPayButton.gameObject.SetActive(true);
        }

        if(smallPayButton.Text != null)
            smallPayButton.Text.gameObject.SetActive(!canDisplayAd);
    }

    /// <summary>
    /// With a time block there are three cases: a finished timer purchases and animates, a missing
    /// timer starts one and rebuilds the blocker UI, and a running timer does nothing here. Without
    /// a time block, an unlock that cannot be bought sends the player to Quests. A PurchaseBlocker
    /// plays the coin animation first, and any other state purchases directly.
    /// </summary>
    private void HandleBlockerClick()
    {
        if (unlock.HasTimeBlock)
        {
            if (unlock.Timer != null && unlock.Timer.IsDone)
            {
                if (unlock.Purchase())
                {
                    AnimateUnlock();
                }
            }
            else if (unlock.Timer == null)
            {
                Zenlevel.HOG.ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ui/ui_timer_start");
                Zenlevel.HOG.ASingleton<TimerManager>.Instance.StartTimer(unlock);
                SetupTimerBlocker();
            }
        }
        else
        {
            if (!unlock.CanPurchase())
            {
                Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Quests);
            }
            else
            {
                switch (currentStoryBeatState)
                {
                    case StorybeatState.PurchaseBlocker:
                        BuySoftCurrencyUnlock();
                        break;

                    default:
                        if (unlock.Purchase())
                        {
                            AnimateUnlock();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Uses only the first entry of unlock.Costs, so Costs needs at least one entry. Input stays
    /// blocked from the dispatch until the flying coins arrive, and Purchase runs only in that
    /// callback.
    /// </summary>
    private void BuySoftCurrencyUnlock()
    {
        var vo = new FlyingElementVO();
        ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(unlock.Costs[0].Item, out vo.Item);
        vo.AmountDelta = unlock.Costs[0].Value;
        vo.Destination = sceneImage.rectTransform;
        vo.PingWhenFinished = true;
        vo.Currency = CurrencyType.SoftCurrency;

        Signals.Get<BlockSignal>().Dispatch(false);

        vo.ElementFinishedAnimating = (FlyingElementVO element) =>
        {
            Signals.Get<UnblockSignal>().Dispatch();

            if (unlock.Purchase())
            {
                AnimateUnlock();
            }
        };

        Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(vo);
    }

    /// <summary>
    /// The footer is visible and interactable only while the node is selected and its state is one
    /// of the five actionable states.
    /// </summary>
    private void OnStoryBeatSelected()
    {
        if (currentlySelected)
        {
            Scale(Vector3.one, true);

            switch (currentStoryBeatState)
            {
                case StorybeatState.Play:
                case StorybeatState.Replay:
                case StorybeatState.PurchaseBlocker:
                case StorybeatState.TrustBlocker:
                case StorybeatState.TimerBlocker:
                    footerCanvasGroup.alpha = 1f;
                    footerCanvasGroup.interactable = true;
                    break;

                default:
                    footerCanvasGroup.alpha = 0f;
                    footerCanvasGroup.interactable = false;
                    break;
            }
        }
        else
        {
            Scale(scaleWhenUnselected, true);

            footerCanvasGroup.alpha = 0f;
            footerCanvasGroup.interactable = false;
        }
    }

    /// <summary>
    /// The location is looked up here and again in SetupState. SetupState needs unlock to be found
    /// whenever the beat is the current one and still locked.
    /// </summary>
    public void Setup(Chapter chapter, int index, StoryBeat storyBeat)
    {
        this.chapter = chapter;
        indexInStorymap = index;
        this.storyBeat = storyBeat;

        ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(storyBeat.UnlockedByItemId, out unlock);
        ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(storyBeat.LocationId, out location);

        SetupState();
        SetupUIRegistry();
    }

    /// <summary>
    /// For example, with an inventory value of 3, beats 0 to 2 are Replay, beat 3 is Play or a
    /// blocker, and beats 4 and above are None. Among the blockers a time block wins over a trust
    /// unlock, and a trust unlock wins over a plain purchase.
    /// </summary>
    private void SetupState()
    {
        Location loc;
        if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(storyBeat.LocationId, out loc))
        {
            SpriteProviderUtils.LoadSprite(sceneImage, loc.GetSpriteName("icon"));
        }

        var inventoryAmount = ASingleton<ModelManager>.Instance.Player.GetItemValue(chapter.Id, PlayerInventoryType.Inventory);

        if (indexInStorymap > inventoryAmount)
        {
            SetScreenState(StorybeatState.None);
        }
        else if (indexInStorymap == inventoryAmount)
        {
            if (storyBeat.IsUnlocked())
            {
                SetScreenState(StorybeatState.Play);
            }
            else
            {
                if (unlock.HasTimeBlock)
                {
                    SetScreenState(StorybeatState.TimerBlocker);
                }
                else
                {
                    if (unlock.IsTrustLevelUnlock(out trustLevel))
                    {
                        SetScreenState(StorybeatState.TrustBlocker);
                    }
                    else
                    {
                        SetScreenState(StorybeatState.PurchaseBlocker);
                    }
                }
            }
        }
        else
        {
            SetScreenState(StorybeatState.Replay);
        }
    }

    /// <summary>
    /// Registers again only when the index changed. For example, chapter 2 at index 5 gives the id
    /// "ch2_storybeat_5".
    /// </summary>
    private void SetupUIRegistry()
    {
        if (uiRegistryComponent == null)
        {
            return;
        }

        if (uiRegistryIndexCache != indexInStorymap)
        {
            uiRegistryComponent.Unregister();
            uiRegistryComponent.ElementId = string.Format("ch{0}_storybeat_{1}", chapter.Id, indexInStorymap);
            uiRegistryComponent.Register();
            uiRegistryIndexCache = indexInStorymap;
        }
    }

    /// <summary>
    /// Leaves timerLabel and unlockIcon as they are; SetupTimerBlocker turns timerLabel on and off
    /// itself.
    /// </summary>
    protected virtual void HideElements()
    {
        playEnergyButton.gameObject.SetActive(false);
        commonButton.gameObject.SetActive(false);
        smallPayButton.gameObject.SetActive(false);
        smallVideoButton.gameObject.SetActive(false);
        priceCommonButton.gameObject.SetActive(false);
        unlockProgress.gameObject.SetActive(false);
        trustLabelContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Calls the base SetState first, hides every control, and then builds only the controls for
    /// the new state. None leaves them all hidden.
    /// </summary>
    protected virtual void SetScreenState(StorybeatState state)
    {
        SetState(state);

        HideElements();

        switch (state)
        {
            case StorybeatState.PurchaseBlocker:
                SetupPurchaseBlocker();
                break;

            case StorybeatState.TimerBlocker:
                SetupTimerBlocker();
                break;

            case StorybeatState.TrustBlocker:
                SetupTrustBlocker();
                break;

            case StorybeatState.Play:
                SetupPlayButton(Zenlevel.Loca.Localization.GetLocaText("ui.global.play"));
                break;

            case StorybeatState.Replay:
                SetupPlayButton(Zenlevel.Loca.Localization.GetLocaText("ui.global.replay"));
                break;
        }

        currentStoryBeatState = state;
    }

    /// <summary>
    /// The cost shown is the energy cost EnergyManager reports for this beat's location.
    /// </summary>
    private void SetupPlayButton(string label)
    {
        playEnergyButton.SetText(label);
        playEnergyButton.SetCost(Zenlevel.HOG.ASingleton<Zenlevel.HOG.EnergySystem.EnergyManager>.Instance.GetLocationEnergyCost(storyBeat.LocationId));
        playEnergyButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns early when the scale already matches, so reselecting does not restart a tween. The
    /// animated path uses a DOTween DOScale over scaleAnimDuration.
    /// </summary>
    private void Scale(Vector3 scale, bool animate)
    {
        if (contents.localScale == scale)
        {
            return;
        }

        if (animate)
        {
            contents.DOScale(scale, scaleAnimDuration);
        }
        else
        {
            contents.localScale = scale;
        }
    }

    /// <summary>
    /// Acts only once the timer is done: it detaches both handlers and rebuilds the blocker, which
    /// then shows the complete button. SetupTimerBlocker also calls it on a running timer, where it
    /// returns at once.
    /// </summary>
    private void TimerOnOnStateChanging(Timer timer)
    {
        if (!timer.IsDone)
        {
            return;
        }

        UnregisterTimer();

        SetupTimerBlocker();
    }

    /// <summary>
    /// Formats the Hours, Minutes and Seconds parts of the remaining time. For example, 1 h 5 min 9
    /// s shows as "01 : 05 : 09". The skip cost is read again on every tick.
    /// </summary>
    private void TimerOnOnTick(Timer timer)
    {
        timerLabel.text = string.Format("{0:00} : {1:00} : {2:00}", timer.TimeRemaining.Hours, timer.TimeRemaining.Minutes, timer.TimeRemaining.Seconds);

        int transactionAmount = 0;
        int transactionItemId = 0;
        unlock.GetSkipCost(out transactionItemId, out transactionAmount);

        smallPayButton.SetCost(transactionAmount);


        if (!timer.IsDone)
        {
            unlockProgress.fillAmount = timer.CompletionPercent;
        }
        else
        {
            unlockProgress.fillAmount = 1f;
        }
    }

    /// <summary>
    /// Disables the Button on the registry object so the node cannot be clicked during the fade. It
    /// swaps in a new instance of unlockMaterial that carries the old texture and tweens _Fade from
    /// 0 to 1 over one second. On completion it restores the old material, reselects the node,
    /// re-enables the button and recomputes the state.
    /// </summary>
    private void AnimateUnlock()
    {
        uiRegistryComponent.gameObject.GetComponent<Button>().enabled = false;
        SetState(StorybeatState.Play);
        HideElements();

        var oldMaterial = sceneImage.material;

        sceneImage.gameObject.SetActive(true);
        sceneImage.color = Color.white;

        sceneImage.material = Instantiate(unlockMaterial);
        sceneImage.material.mainTexture = oldMaterial.mainTexture;
        sceneImage.materialForRendering.SetFloat("_Fade", 0f);
        sceneImage.materialForRendering.DOFloat(1f, "_Fade", 1f).SetEase(Ease.InCirc).OnComplete(() =>
        {
            sceneImage.material = oldMaterial;
            Signals.Get<StorymapComponentSelectedSignal>().Dispatch(this);
            uiRegistryComponent.gameObject.GetComponent<Button>().enabled = true;
            SetupState();
        });
    }


    /// <summary>
    /// Does nothing without a running timer. The handlers are detached before SkipTimer, so the
    /// skip does not reach them. A zero skip cost refreshes the state at once; otherwise a
    /// hard-currency animation of the first debit's quantity plays and the UI is rebuilt when it
    /// finishes. If the skip cannot be afforded, the shop opens on the money category.
    /// </summary>
    public void PurchaseTimerBlocker()
    {
        if (unlock.Timer == null || unlock.Timer.IsDone)
        {
            return;
        }

        int transactionItemId;
        int transactionAmount;
        if (unlock.CanSkipTimer(out transactionItemId, out transactionAmount))
        {
            unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
            unlock.Timer.OnTick -= TimerOnOnTick;

            if (unlock.SkipTimer())
            {
                if (transactionAmount == 0)
                {
                    SetupState();
                    return;
                }

                var vo = new FlyingElementVO();
                ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(transactionItemId, out vo.Item);
                vo.AmountDelta = (int)unlock.GetSkipTimerTransaction().Debits[0].Quantity;
                vo.Destination = sceneImage.rectTransform;
                vo.PingWhenFinished = true;
                vo.Currency = CurrencyType.HardCurrency;

                Signals.Get<BlockSignal>().Dispatch(false);

                vo.ElementFinishedAnimating = (FlyingElementVO element) =>
                {
                    Signals.Get<UnblockSignal>().Dispatch();
                    TimerOnOnStateChanging(unlock.Timer);
                    SetupState();
                };

                Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(vo);
            }
        }
        else
        {
            ASingleton<UIManager>.Instance.OpenDialog<ShopDialogProperties>("ShopDialog",
                new ShopDialogProperties(ShopCategory.Money, "story_map_beat_time_unlock")
            );
        }
    }

    /// <summary>
    /// Attaches handlers to unlock.Timer, not to the timer passed in, and only when none are
    /// attached yet.
    /// </summary>
    private void RegisterTimer(Timer timer)
    {
        if (!hasSetupTimer && unlock.Timer != null)
        {
            unlock.Timer.OnStateChanging += TimerOnOnStateChanging;
            unlock.Timer.OnTick += TimerOnOnTick;
            hasSetupTimer = true;
        }
    }

    private void UnregisterTimer()
    {
        if (hasSetupTimer && unlock.Timer != null)
        {
            unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
            unlock.Timer.OnTick -= TimerOnOnTick;
            hasSetupTimer = false;
        }
    }

    /// <summary>
    /// The label uses the unlock's own "unlock" text when that key exists, else the generic one.
    /// Both branches build the same button.
    /// </summary>
    private void SetupPurchaseBlocker()
    {
        unlockIcon.sprite = coinLockIcon;
        if (!unlock.HasCosts())
        {

            priceCommonButton.gameObject.SetActive(true);
            priceCommonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("unlock")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("unlock")) : Zenlevel.Loca.Localization.GetLocaText("ui.global.unlock"),
                unlock.Costs,
                Unlock.GetUnlockSpriteName);
        }
        else
        {
            priceCommonButton.gameObject.SetActive(true);
            priceCommonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("unlock")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("unlock")) : Zenlevel.Loca.Localization.GetLocaText("ui.global.unlock"),
                unlock.Costs,
                Unlock.GetUnlockSpriteName
                );
        }
    }

    /// <summary>
    /// Hands the unlock to AdManager, which handles the timer discount.
    /// </summary>
    public void ReduceTimerWithAd()
    {
       Zenlevel.HOG.ASingleton<AdManager>.Instance.ShowAdToDiscountTimer(unlock); 
    }

    /// <summary>
    /// Handles three cases. Without a timer it shows a start button. With a running timer it shows
    /// the progress bar, the countdown, and the pay or video button, fills the label right away
    /// with one tick and then subscribes. With a finished timer it shows a full bar and a complete
    /// button.
    /// </summary>
    private void SetupTimerBlocker()
    {
        SpriteProviderUtils.LoadSprite(unlockIcon, unlock.GetSpriteName());

        if (unlock.Timer == null)
        {
            commonButton.gameObject.SetActive(true);
            commonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("start")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("start")) : Zenlevel.Loca.Localization.GetLocaText("analysis.start"));

            timerLabel.gameObject.SetActive(false);
        }
        else
        {
            CheckAds();

            unlockProgress.gameObject.SetActive(true);

            timerLabel.gameObject.SetActive(true);

            if (!unlock.Timer.IsDone)
            {
                TimerOnOnTick(unlock.Timer);
                TimerOnOnStateChanging(unlock.Timer);
                RegisterTimer(unlock.Timer);

                commonButton.gameObject.SetActive(false);
                smallPayButton.gameObject.SetActive(true);

                bool canDisplayAd = Zenlevel.HOG.ASingleton<AdManager>.Instance.AdReadyToBeDisplayed(AdFeature.TimerDiscount);

                if (smallPayButton.Text != null)
                {
                    smallPayButton.Text.gameObject.SetActive(!canDisplayAd);
                }

                smallVideoButton.gameObject.SetActive(canDisplayAd);

                int transactionAmount = 0;
                int transactionItemId = 0;
                unlock.GetSkipCost(out transactionItemId, out transactionAmount);

                smallPayButton.SetCost(transactionAmount);
            }
            else
            {
                unlockProgress.fillAmount = 1f;
                smallPayButton.gameObject.SetActive(false);
                smallVideoButton.gameObject.SetActive(false);
                commonButton.gameObject.SetActive(true);
                timerLabel.gameObject.SetActive(false);
                
                commonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("complete")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("complete")) : Zenlevel.Loca.Localization.GetLocaText("analysis.complete"));
            }
        }
    }

    /// <summary>
    /// The bar shows only the fractional part of the trust level. For example, 2.4 fills the bar to
    /// 0.4. The label shows the value of the first prerequisite, so PreRequisites needs at least
    /// one entry.
    /// </summary>
    private void SetupTrustBlocker()
    {
        unlockProgress.gameObject.SetActive(true);
        trustLabelContainer.gameObject.SetActive(true);

        float progress = trustLevel.GetCharacter().CalculateTrustLevel(0);

 
        trustLevelText.text = unlock.PreRequisites[0].Value.ToString();
        unlockProgress.fillAmount = progress- (int) progress;
        SpriteProviderUtils.LoadSprite(unlockIcon, trustLevel.GetCharacter().GetSpriteName("icon"));
        commonButton.gameObject.SetActive(true);

        if (!unlock.HasPrerequisites())
        {
            commonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("requires")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("requires")) : Zenlevel.Loca.Localization.GetLocaText("ui.global.requires"),
                unlock.PreRequisites);
        }
        else
        {
            commonButton.Setup(
                true,
                Zenlevel.Loca.Localization.HasKey(unlock.GetLocaId("unlock")) ? Zenlevel.Loca.Localization.GetLocaText(unlock.GetLocaId("unlock")) : Zenlevel.Loca.Localization.GetLocaText("ui.global.unlock"),
                unlock.Costs,
                Unlock.GetUnlockSpriteName);
        }
    }

    /// <summary>
    /// Disabling the node runs Dispose, so a hidden node keeps no timer handlers or registry entry.
    /// </summary>
    private void OnDisable()
    {
        Dispose();
    }

    /// <summary>
    /// The registry is always unregistered and the cache reset. The handlers and beat fields are
    /// cleared only when the chapter, the unlock and a timer all exist.
    /// </summary>
    public void Dispose()
    {
        uiRegistryIndexCache = -1;

        if (uiRegistryComponent != null)
        {
            uiRegistryComponent.Unregister();
        }

        if (null == chapter || null == unlock || unlock.Timer == null)
        {
            return;
        }

        unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
        unlock.Timer.OnTick -= TimerOnOnTick;
        hasSetupTimer = false;

        chapter = null;
        indexInStorymap = 0;
        storyBeat = null;
    }

    #endregion
}

/*
 * Drives one story-map card that stands between the current chapter and the next one. Setup stores
 * both chapters, finds the next chapter's unlock item and wires a download block to this card,
 * then SetupState chooses the card's state from story-beat progress, unlock status and download
 * status. Setting Selected rescales the card and shows or hides its footer and buttons. Clicks are
 * routed by state to opening or downloading the chapter, starting the unlock timer or collecting
 * the unlock. While the timer runs, its tick and state events refresh the countdown and skip
 * price, and Dispose removes every handler that Setup and the timer attached.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.Timer;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class StoryMapChapterComponent : AStateBasedElement<StoryMapChapterComponentStateConfigEntry, StorybeatChapterState>, IStoryMapComponent
{
    private Chapter nextChapter;
    private Chapter currentChapter;
    protected bool currentlySelected;

    [SerializeField] private RectTransform contents;
    [SerializeField] private RectTransform buttonsPanel;
    [SerializeField] private Text timerLabel;
    [SerializeField] private CommonPriceButton smallPayButton;
    [SerializeField] private CommonPriceButton smallVideoButton;
    [SerializeField] private CommonPriceButton commonButton;
    [SerializeField] private Image chapterIcon;

    [SerializeField] private Button downloadButton;
    [SerializeField] private Image downloadButtonIcon;
    [SerializeField] private Sprite[] downloadButtonIconPrefabs;
    [SerializeField] private Text downloadButtonText;
    [SerializeField] private GameObject downloadingGroup;
    [SerializeField] private Text downloadingText;
    [SerializeField] private Image downloadingPercFill;
    [SerializeField] private UIRegistryComponent uiRegistry;

    [SerializeField] private Text chapterHeader;

    //Scale animation
    [SerializeField] private Vector3 scaleWhenUnselected = new Vector3(0.75f, 0.75f, 0.75f);
    [SerializeField] private float scaleAnimDuration = 0.25f;

    [SerializeField] private CanvasGroup footerCanvasGroup;

    [SerializeField] private VideoAdTimerComponent videoAdTimer;

    /// <summary>
    /// Unlock item of the next chapter, set in Setup. The timer blocker, the skip purchase and the
    /// ad discount all act on it.
    /// </summary>
    private Unlock unlock;
    /// <summary>
    /// True while this card is subscribed to unlock.Timer events, so RegisterTimer never subscribes
    /// twice.
    /// </summary>
    private bool hasSetupTimer;
    private Text videoAdText;

    /// <summary>
    /// Tracks the download of the next chapter's content block and reports status and progress
    /// through events.
    /// </summary>
    private readonly ChapterDownloadBlock download = new ChapterDownloadBlock();

    /// <summary>
    /// The chapter counts as final when its id equals the ChapterId of the last configured chapter
    /// entry. The list must not be empty, because Count - 1 is used as an index.
    /// </summary>
    public static bool IsFinalBlockerInTheGame(Chapter currentChapter)
    {
        List<ChapterListEntry> chapterItems = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items;
        return currentChapter.Id == chapterItems[chapterItems.Count - 1].ChapterId;
    }

    public void Setup(Chapter nextChapter, Chapter currentChapter)
    {
        this.nextChapter = nextChapter;
        this.currentChapter = currentChapter;

        // For the final chapter the card shows None until the player's count reaches
        // StoryBeatCount, then ComingSoon. There is no return here, so a non-null nextChapter
        // later overwrites both the header and the state.
        if (IsFinalBlockerInTheGame(currentChapter))
        {
            chapterHeader.text = Localization.GetLocaText("coming.soon");

            // Progress is the inventory value stored under the chapter's own id. With
            // StoryBeatCount 5 and a value of 5, the chapter counts as finished.
            long currentPlayerProgress = ASingleton<ModelManager>.Instance.Player.GetItemValue(this.currentChapter.Id, PlayerInventoryType.Inventory);

            if (currentChapter.StoryBeatCount > currentPlayerProgress)
            {
                SetScreenState(StorybeatChapterState.None);
            }else
            {
                SetScreenState(StorybeatChapterState.ComingSoon);
            }
        }

        // Without a next chapter, no unlock, download or listener is wired. Dispose relies on this
        // by returning early when nextChapter is null.
        if (this.nextChapter == null) return;

        ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(this.nextChapter.UnlockedByItemId, out unlock);

        this.download.Setup(HOGDownloadManager.GetChapterBlock(nextChapter.Id));
        // Handlers are attached before Refresh, so any state change that Refresh raises reaches
        // this card. Dispose removes these same handlers.
        this.download.OnStateChanged += this.DownloadStateChanged;
        this.download.OnDownloadProgress += this.DownloadProgressChanged;
        this.download.Refresh();
        downloadButton.onClick.AddListener(OnDownloadButtonClicked);

        chapterHeader.text = Localization.GetLocaText(this.nextChapter.GetLocaId());
        SetupState();
    }

    /// <summary>
    /// A running download is paused. Any other status starts Download, so the button works as a
    /// start and pause toggle.
    /// </summary>
    private void OnDownloadButtonClicked()
    {
        if (this.download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloading)
        {
            this.download.Pause();
        }
        else
        {
            this.download.Download();
        }
    }

    /// <summary>
    /// Rebuilds the card from scratch. It registers the UI element id for the current chapter
    /// (chapter id 3 gives "chapter3_blocker"), hides every button, the timer label and the
    /// download group, and then picks a state.
    /// </summary>
    private void SetupState()
    {
        if (uiRegistry != null)
        {
            uiRegistry.ElementId = string.Format("chapter{0}_blocker", currentChapter.Id);
            uiRegistry.Register();
        }

        SpriteProviderUtils.LoadSprite(chapterIcon, nextChapter.GetSpriteName("icon"));
        downloadingGroup.gameObject.SetActive(false);
        downloadButton.gameObject.SetActive(false);
        commonButton.Setup(true, Localization.GetLocaText("ui.storymap.nextchapter"));
        commonButton.gameObject.SetActive(false);
        smallVideoButton.gameObject.SetActive(false);
        smallPayButton.gameObject.SetActive(false);
        timerLabel.gameObject.SetActive(false);

        // Fewer counted beats than StoryBeatCount means None. Otherwise the next chapter's unlock
        // decides between Play, NotDownloaded and TimerBlocker. The else-if condition is just the
        // complement of the first test.
        long currentPlayerProgress = ASingleton<ModelManager>.Instance.Player.GetItemValue(currentChapter.Id, PlayerInventoryType.Inventory);

        if (currentChapter.StoryBeatCount > currentPlayerProgress)
        {
            SetScreenState(StorybeatChapterState.None);
        }
        else if (currentChapter.StoryBeatCount <= currentPlayerProgress)
        {
            // An unlocked chapter becomes Play only if its download status reads Downloaded at
            // this moment.
            if (nextChapter.IsUnlocked())
            {
                bool isDownloaded = this.download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloaded;
                SetScreenState(isDownloaded ? StorybeatChapterState.Play : StorybeatChapterState.NotDownloaded);
            }
            else
            {
                SetScreenState(StorybeatChapterState.TimerBlocker);
            }
        }
    }

    /// <summary>
    /// Runs from the Selected setter. A selected card grows to full size, and its footer is shown
    /// in Play, NotDownloaded and TimerBlocker, except for the final chapter, where the footer
    /// keeps its previous values. An unselected card shrinks and leaves the footer untouched. The
    /// buttons panel always follows selection.
    /// </summary>
    private void OnStoryBeatSelected()
    {
        if (currentlySelected)
        {
            Scale(Vector3.one, true);
            switch (currentState)
            {
                case StorybeatChapterState.Play:
                case StorybeatChapterState.NotDownloaded:
                case StorybeatChapterState.TimerBlocker:
                    if (!IsFinalBlockerInTheGame(currentChapter))
                    {
                        footerCanvasGroup.alpha = 1;
                        footerCanvasGroup.interactable = true;
                    }
                    break;
                default:
                    footerCanvasGroup.alpha = 0;
                    footerCanvasGroup.interactable = false;
                    break;
            }
        }
        else
        {
            Scale(scaleWhenUnselected, true);
        }
        buttonsPanel.gameObject.SetActive(currentlySelected);
    }

    /// <summary>
    /// Only TimerBlocker needs extra work after the state switch, because its buttons and timer
    /// depend on the unlock.
    /// </summary>
    protected virtual void SetScreenState(StorybeatChapterState state)
    {
        SetState(state);

        switch (state)
        {
            case StorybeatChapterState.TimerBlocker:
                SetupTimerBlocker();
                break;
        }
    }

    /// <summary>
    /// The percentage is used as a 0 to 1 fraction. 0.42 gives "042%" through the D3 format and a
    /// fill of 0.58, so the fill image shrinks as the download advances.
    /// </summary>
    private void DownloadProgressChanged(float percentage)
    {
        downloadingText.text = ((int)(percentage * 100)).ToString("D3") + "%";

        downloadingPercFill.fillAmount = 1 - percentage;
    }

    /// <summary>
    /// Re-reads the download block. If the chapter is both unlocked and downloaded, the card
    /// switches to Play. Otherwise the download controls are updated: the info text, the button
    /// (enabled only when the network is Available) and its icon.
    /// </summary>
    private void DownloadStateChanged(ChapterDownloadBlock obj)
    {
        this.download.Refresh();

        // Only a finished download of an unlocked chapter switches the card to Play; a locked
        // chapter's card keeps its timer blocker.
        var realDownloaded = this.download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloaded;
        var chapterUnlocked = this.nextChapter.IsUnlocked();
        var chapterDownloaded = chapterUnlocked && realDownloaded;
        downloadButton.gameObject.SetActive(!chapterDownloaded);

        if (chapterDownloaded)
        {
            SetScreenState(StorybeatChapterState.Play);
            downloadingGroup.SetActive(false);
        }
        else
        {
            downloadingText.text = this.download.GetCurrentInfoLocaText();
            downloadButton.interactable = this.download.NetworkStats == ChapterDownloadBlock.NetworkState.Available;
            downloadButtonText.text = this.download.GetCurrentButtonLocaText();

            // Index 2 is used while downloading, 1 for NotDownloaded or None, and 3 for any other
            // status. downloadButtonIconPrefabs therefore needs at least four entries.
            var iconIndex = 3;

            switch (this.download.DownloadStats)
            {
                case ChapterDownloadBlock.DownloadState.Downloading:
                    iconIndex = 2;
                    break;
                case ChapterDownloadBlock.DownloadState.NotDownloaded:
                case ChapterDownloadBlock.DownloadState.None:
                    iconIndex = 1;
                    break;
            }

            downloadButtonIcon.sprite = downloadButtonIconPrefabs[iconIndex];
        }
    }

    /// <summary>
    /// There are three cases. With no timer yet, the start button shows. With a running timer, the
    /// countdown and the pay and video buttons show. With a done timer, the complete button shows.
    /// Both labels fall back to the generic analysis texts when the unlock-specific key is missing.
    /// </summary>
    private void SetupTimerBlocker()
    {
        if (unlock.Timer == null)
        {
            commonButton.gameObject.SetActive(true);

            timerLabel.gameObject.SetActive(false);

            commonButton.Setup(true, Localization.HasKey(unlock.GetLocaId("start"))
                ? Localization.GetLocaText(unlock.GetLocaId("start"))
                : Localization.GetLocaText("analysis.start"));
        }
        else if (unlock.Timer.IsDone == false)
        {
            // The handlers are called directly so the label and price fill in at once instead of
            // waiting for the first tick.
            TimerOnOnTick(unlock.Timer);
            TimerOnOnStateChanging(unlock.Timer);

            RegisterTimer(unlock.Timer);

            commonButton.gameObject.SetActive(false);
            smallPayButton.gameObject.SetActive(true);

            timerLabel.gameObject.SetActive(true);

            // CheckAds runs after the pay button is shown and may hide it again.
            CheckAds();

            int cost = 0;
            int costItemId = 0;

            // Only the second out value is shown as the price; costItemId is ignored.
            unlock.GetSkipCost(out costItemId, out cost);

            smallPayButton.SetCost(cost);
        }
        else
        {
            smallPayButton.gameObject.SetActive(false);
            smallVideoButton.gameObject.SetActive(false);
            commonButton.gameObject.SetActive(true);

            timerLabel.gameObject.SetActive(false);

            commonButton.Setup(true, Localization.HasKey(unlock.GetLocaId("complete"))
                ? Localization.GetLocaText(unlock.GetLocaId("complete"))
                : Localization.GetLocaText("analysis.complete"));
        }
    }

    public void GoToMasteryPlay()
    {
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Locations);
    }

    #region IStoryMapComponent
    /// <summary>
    /// The index comes from sibling order in the hierarchy, so reordering siblings changes it.
    /// </summary>
    public int IndexInStorymap
    {
        get { return transform.GetSiblingIndex(); }
    }

    /// <summary>
    /// Every assignment re-runs OnStoryBeatSelected, even when the value is unchanged. Scale then
    /// returns early if the card is already at its target size.
    /// </summary>
    public bool Selected
    {
        get
        {
            return currentlySelected;
        }
        set
        {
            currentlySelected = value;
            OnStoryBeatSelected();
        }
    }
    #endregion

    /// <summary>
    /// Returns false when Setup got no next chapter or after Dispose.
    /// </summary>
    public bool IsUnlocked()
    {
        return nextChapter != null && nextChapter.IsUnlocked();
    }

    public RectTransform RectTransform
    {
        get { return GetComponent<RectTransform>(); }
    }

    #region Buttoncallbacks
    /// <summary>
    /// A click on an unselected card only dispatches the selection signal. Once the card is
    /// selected, only Play and TimerBlocker act; NotDownloaded and ComingSoon do nothing here.
    /// </summary>
    public void ClickChapterbeat()
    {
        if (!currentlySelected)
        {
            Signals.Get<StorymapComponentSelectedSignal>().Dispatch(this);
            return;
        }

        switch (currentState)
        {
            case StorybeatChapterState.None:
                break;
            case StorybeatChapterState.Play:
                //Go To Map
                OpenChapter();
                break;
            case StorybeatChapterState.TimerBlocker:
                HandleBlockerClick();
                break;
        }
    }

    /// <summary>
    /// Navigates only when the download is complete. Otherwise it behaves like the download button,
    /// starting or pausing the download.
    /// </summary>
    private void OpenChapter()
    {
        if (this.download.DownloadStats == ChapterDownloadBlock.DownloadState.Downloaded)
        {
            Signals.Get<NavigateToChapterSignal>().Dispatch(nextChapter);
        }else
        {
            this.OnDownloadButtonClicked();
        }
    }

    /// <summary>
    /// CheckAds right after the ad request refreshes which of the video and pay buttons are
    /// visible.
    /// </summary>
    public void ReduceTimerWithAd()
    {
        ASingleton<AdManager>.Instance.ShowAdToDiscountTimer(unlock);
        CheckAds();
    }

    /// <summary>
    /// Does nothing when there is no running timer or the player already holds the unlock item.
    /// When the skip is affordable, the tick and state handlers are removed so timer events don't
    /// overwrite the countdown animation. Otherwise the money shop opens.
    /// </summary>
    public void PurchaseBlocker()
    {
        //Skip via premium
        if (unlock.Timer == null || unlock.Timer.IsDone || ASingleton<ModelManager>.Instance.Player.HasItem(unlock.Id, PlayerInventoryType.Inventory)) return;

        if (unlock.CanSkipTimer())
        {
            unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
            unlock.Timer.OnTick -= this.TimerOnOnTick;

            FlyingElementVO flying = new FlyingElementVO();
            // The fly-in amount is the quantity of the skip transaction's first debit, cast to
            // int, so the transaction needs at least one debit.
            flying.AmountDelta = (int)unlock.GetSkipTimerTransaction().Debits[0].Quantity;
            flying.Destination = chapterIcon.rectTransform;
            flying.PingWhenFinished = true;
            flying.Currency = CurrencyType.HardCurrency;

            // Input is blocked during the currency fly-in and unblocked at the end of
            // LerpRemainingDuration, or at once if SkipTimer fails.
            Signals.Get<BlockSignal>().Dispatch(false);
            // Runs after the currency animation. The timer is actually skipped only here.
            flying.ElementFinishedAnimating = (vo) =>
            {
                //remove money -> unlock timer early
                if (unlock.SkipTimer())
                {
                    StartCoroutine(LerpRemainingDuration());
                }
                else
                {
                    Signals.Get<UnblockSignal>().Dispatch();
                }
            };

            Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(flying);
        }
        else
        {
            //Open Shop
            ASingleton<UIManager>.Instance.OpenDialog<ShopDialogProperties>("ShopDialog", 
                new ShopDialogProperties(ShopCategory.Money, "shop_dialog_no_money"));
        }
    }

    /// <summary>
    /// The video button shows when a TimerDiscount ad is ready. The pay button always shows without
    /// an ad; with an ad, it shows unless PurchaseTimerHC is restricted. For example, with an ad
    /// ready and purchase restricted, only the video button shows, and its text is visible because
    /// the pay button is hidden.
    /// </summary>
    private void CheckAds()
    {
        bool adReadyFromFeature = ASingleton<AdManager>.Instance.AdReadyToBeDisplayed(AdFeature.TimerDiscount);
        // isChapterBlocker is true exactly when the Unity Ads Advertisement reports it is not
        // ready.
        videoAdTimer.Setup(ASingleton<AdManager>.Instance.AdTokenItem, hasReachedCap: false, isChapterBlocker: !UnityEngine.Advertisements.Advertisement.IsReady(), capLocaString: "chapter.blocker.no.ads.available");

        smallVideoButton.gameObject.SetActive(adReadyFromFeature);
        if (!adReadyFromFeature)
        {
            smallPayButton.gameObject.SetActive(true);
        }
        else
        {
            smallPayButton.gameObject.SetActive(!ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.PurchaseTimerHC));
        }

        if (smallPayButton.Text != null)
        {
            smallPayButton.Text.gameObject.SetActive(!adReadyFromFeature);
        }

        smallVideoButton.Text.gameObject.SetActive(!smallPayButton.gameObject.activeSelf);
    }

    #endregion

    /// <summary>
    /// Acts only once the timer is done. It drops the subscriptions and redraws the blocker, which
    /// then lands in the complete branch.
    /// </summary>
    private void TimerOnOnStateChanging(Zenlevel.HOG.Timer.Timer timer)
    {
        if (!timer.IsDone) return;

        this.UnregisterTimer();
        SetupTimerBlocker();
    }

    private void TimerOnOnTick(Zenlevel.HOG.Timer.Timer timer)
    {
        // Hours include days times 24, so 1 day, 2 h, 5 m, 9 s shows as "26:05:09". The skip price
        // is re-read on every tick.
        timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timer.TimeRemaining.Hours + timer.TimeRemaining.Days*24, timer.TimeRemaining.Minutes, timer.TimeRemaining.Seconds);

        int cost = 0;
        int costItemId = 0;

        unlock.GetSkipCost(out costItemId, out cost);

        smallPayButton.SetCost(cost);
    }

    /// <summary>
    /// Subscribes to unlock.Timer, not to the argument. hasSetupTimer keeps the handlers from being
    /// added twice.
    /// </summary>
    private void RegisterTimer(Zenlevel.HOG.Timer.Timer timer)
    {
        if (this.hasSetupTimer == false && unlock.Timer != null)
        {
            unlock.Timer.OnStateChanging += this.TimerOnOnStateChanging;
            unlock.Timer.OnTick += this.TimerOnOnTick;

            hasSetupTimer = true;
        }
    }

    private void UnregisterTimer()
    {
        if (this.hasSetupTimer && unlock.Timer != null)
        {
            unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
            unlock.Timer.OnTick -= this.TimerOnOnTick;

            this.hasSetupTimer = false;
        }
    }

    /// <summary>
    /// With a done timer, it buys the unlock, raises both unlock signals and opens the chapter.
    /// With no timer, it plays the start sound, starts the timer and shows the running blocker.
    /// With a running timer, only the final SetupState runs, which redraws the card in every case.
    /// </summary>
    private void HandleBlockerClick()
    {
        if(currentState == StorybeatChapterState.None)
        {
            return;
        }

        if (unlock.Timer != null && unlock.Timer.IsDone)
        {
            unlock.Purchase();

            Signals.Get<ChapterUnlockedSignal>().Dispatch();
            Signals.Get<OnChapterUnlocked>().Dispatch(unlock);
            OpenChapter();
        }
        else if (unlock.Timer == null)
        {
            ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ui/ui_timer_start");
            ASingleton<TimerManager>.Instance.StartTimer<Unlock>(unlock);
            SetupTimerBlocker();
        }

        this.SetupState();
    }

    /// <summary>
    /// Counts down seconds, then minutes, then hours on the label as a visual effect.
    /// </summary>
    private IEnumerator LerpRemainingDuration(float duration = .5f)
    {
       // The label first shows the real remaining time, without days.
       Zenlevel.HOG.Timer.Timer timer = unlock.Timer;
       timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timer.TimeRemaining.Hours, timer.TimeRemaining.Minutes, timer.TimeRemaining.Seconds);

       // Three phases count the seconds, then the minutes, then the hours down to zero. The step
       // is scaled so each phase lasts duration/3, duration/2 and duration. For example, 30 s with
       // duration 0.5 gives a step of 180 per second and reaches 0 in about 0.17 s. A phase whose
       // value is zero is skipped.
       float remainingTime = unlock.Timer.TimeRemaining.Seconds;
       float step = remainingTime / duration * 3;
       while (remainingTime > 0)
       {
           remainingTime -= step * Time.deltaTime;
           timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", unlock.Timer.TimeRemaining.Hours, unlock.Timer.TimeRemaining.Minutes, Mathf.Max(0, remainingTime));
           yield return null;
       }
      
       remainingTime = timer.TimeRemaining.Minutes;
       step = remainingTime / duration * 2;
       while (remainingTime > 0)
       {
           remainingTime -= step * Time.deltaTime;
           timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", timer.TimeRemaining.Hours, Mathf.Max(0, remainingTime), 0);
           yield return null;
       }
      
       remainingTime = timer.TimeRemaining.Hours;
       step = remainingTime / duration;
       while (remainingTime > 0)
       {
           remainingTime -= step * Time.deltaTime;
           timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", Mathf.Max(0, remainingTime), 0, 0);
           yield return null;
       }

        // Once the countdown ends, input is unblocked, the timer's done path runs and the card is
        // rebuilt. HandleBlockerClick then buys the unlock and opens the chapter if the timer
        // reports done.
        Signals.Get<UnblockSignal>().Dispatch();
        TimerOnOnStateChanging(timer);
        SetupState();
        HandleBlockerClick();
    }

    /// <summary>
    /// Does nothing if the card is already at the target scale. Otherwise the animated path tweens
    /// contents with DOTween over scaleAnimDuration.
    /// </summary>
    private void Scale(Vector3 scale, bool animate)
    {
        if (contents.localScale == scale) return;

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
    /// The UI registry is always unregistered. The rest runs only if both chapters are set,
    /// matching what Setup wired. Clearing the chapters makes a second call do only the registry
    /// part.
    /// </summary>
    public void Dispose()
    {
        if ( uiRegistry != null )
        {
            uiRegistry.Unregister();
        }

        if(null == nextChapter || null == currentChapter)
        {
            return;
        }

        if (null != unlock && unlock.Timer != null)
        {
            unlock.Timer.OnStateChanging -= this.TimerOnOnStateChanging;
            unlock.Timer.OnTick -= this.TimerOnOnTick;
            this.hasSetupTimer = false;
        }

        this.downloadButton.onClick.RemoveListener(this.OnDownloadButtonClicked);
        this.download.OnStateChanged -= this.DownloadStateChanged;
        this.download.OnDownloadProgress -= this.DownloadProgressChanged;
        this.download.Dispose();

        nextChapter = null;
        currentChapter = null;
    }
}

/// <summary>
/// Carries the story-map component the player tapped while it was unselected.
/// </summary>
public class StorymapComponentSelectedSignal : ASignal<IStoryMapComponent>
{
}

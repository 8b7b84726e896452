/*
 * Shows the selected chapter's story beats as a horizontal scroll strip, with an optional trailing
 * entry for the next chapter, and keeps one entry selected with its narrative text shown.
 * OnPropertiesSet resolves the chapter, rebuilds the strip through Populate and SetupNextChapter,
 * and picks the starting entry from the player's progress. OnStorymapComponentSelected then marks
 * the selection, fills the texts and starts the ScrollTo coroutine. Signals drive selection,
 * chapter navigation, scroll restriction and centering. The fields storyBeat, selectedBeatIndex,
 * currentBeat and enteringScreen carry state between these steps.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Loca;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryMapDialogController : ADialogScreenController<StoryMapDialogProperties>
{
    [SerializeField]
    private StoryMapComponent templateStorybeat;
    
    [SerializeField]
    private StoryMapChapterComponent templateChapter;
    
    [SerializeField]
    private ScrollRectManager scrollRectManager;
    
    [SerializeField]
    private Text narrativeContentText;
    
    [SerializeField]
    private Text narrativeHeaderText;
    
    [SerializeField]
    private Text chapterHeader;
    
    [SerializeField]
    private float scrollToDuration = 0.5f;

    /// <summary>
    /// -1 means no chapter has been shown; the rebuild check in OnPropertiesSet treats -1 as a
    /// reason to call Populate.
    /// </summary>
    private int previousSelectedChapterId = -1;
    private StoryMapChapterComponent storyMapChapter;
    private Chapter selectedChapter;
    /// <summary>
    /// -1 means no beat has been chosen, so OnPropertiesSet seeds it from currentBeat; a value
    /// equal to StoryBeatCount points at the trailing next-chapter entry.
    /// </summary>
    private int selectedBeatIndex = -1;
    private List<StoryMapComponent> storymapComponents = new List<StoryMapComponent>();
    /// <summary>
    /// The entry to select again when the object becomes active; OnEnable passes it back into
    /// OnStorymapComponentSelected.
    /// </summary>
    private IStoryMapComponent storyBeat;
    /// <summary>
    /// Set by OnPropertiesSet and cleared by the first ScrollTo, so the first scroll after opening
    /// jumps with zero duration instead of animating.
    /// </summary>
    private bool enteringScreen;
    /// <summary>
    /// The player's progress in the chapter, read as an inventory value keyed by the chapter id;
    /// beats with a lower index count as played.
    /// </summary>
    private int currentBeat;

    public override void AddListeners()
    {
        base.AddListeners();

        Signals.Get<StorymapComponentSelectedSignal>().AddListener(new Callback<IStoryMapComponent>(OnStorymapComponentSelected));
        Signals.Get<NavigateToChapterSignal>().AddListener(new Callback<Chapter>(OnNavigateToChapter));
        Signals.Get<RestrictionChangedSignal>().AddListener(new Callback<RestrictableFeature, bool>(OnRestrictionChanged));
        Signals.Get<CenterOnBeatIndexSignal>().AddListener(new Callback<int, float>(OnCenterOnBeat));
    }
    public override void RemoveListeners()
    {
        base.RemoveListeners();

        Signals.Get<StorymapComponentSelectedSignal>().RemoveListener(new Callback<IStoryMapComponent>(OnStorymapComponentSelected));
        Signals.Get<NavigateToChapterSignal>().RemoveListener(new Callback<Chapter>(OnNavigateToChapter));
        Signals.Get<RestrictionChangedSignal>().RemoveListener(new Callback<RestrictableFeature, bool>(OnRestrictionChanged));
        Signals.Get<CenterOnBeatIndexSignal>().RemoveListener(new Callback<int, float>(OnCenterOnBeat));
    }

    private void OnRestrictionChanged(RestrictableFeature feature, bool disabled)
    {
        if (feature == RestrictableFeature.ScrollStoryMap)
        {
            // A restricted feature turns horizontal scrolling off, and lifting the restriction
            // turns it back on.
            scrollRectManager.ScrollRect.horizontal = !disabled;
        }
    }

    private void OnNavigateToChapter(Chapter chapter)
    {
        // The chapter is stored before navigating so that OnPropertiesSet reads it back through
        // GetSelectedChapter.
        ChaptersConfig.SetSelectedChapter(chapter);
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Storymap);
    }

    public void OpenChapterDialog()
    {
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.ChapterSelection);
    }

    private void OnCenterOnBeat(int beatIndex, float travelTime)
    {
        // beatIndex must be a valid index into storymapComponents; the trailing chapter entry
        // can't be reached this way.
        scrollRectManager.FocusOnElement(storymapComponents[beatIndex].RectTransform, travelTime);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        enteringScreen = true;
        selectedChapter = ChaptersConfig.GetSelectedChapter();

        // Applies the restriction as it stands when the dialog opens; later changes arrive through
        // OnRestrictionChanged.
        scrollRectManager.ScrollRect.horizontal = !RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.ScrollStoryMap);

        if (selectedChapter == null)
        {
            // With no stored selection, falls back to the latest unlocked chapter and stores it,
            // so the next open reuses it.
            selectedChapter = ChaptersConfig.GetLatestUnlockedChapter();
            ChaptersConfig.SetSelectedChapter(selectedChapter);

            if (selectedChapter != null)
            {
                properties.SelectedChapterId = selectedChapter.Id;
            }
        }
        else
        {
            properties.SelectedChapterId = selectedChapter.Id;
        }

        if (storymapComponents == null || storymapComponents.Count == 0 || previousSelectedChapterId != properties.SelectedChapterId || previousSelectedChapterId == -1)
        {
            Populate();
            
            // For example, a value of 3 means beats 0 to 2 are played and beat 3 is the current
            // one.
            currentBeat = (int)ModelManager.Instance.Player.GetItemValue(selectedChapter.Id, PlayerInventoryType.Inventory);
            
            if (selectedBeatIndex == -1)
            {
                selectedBeatIndex = currentBeat;
            }

            bool isReplay = GameSessionController.Instance.GameSessionInfo != null && GameSessionController.Instance.GameSessionInfo.SessionVO.IsReplay;
            Chapter latestUnlockedChapter = ChaptersConfig.GetLatestUnlockedChapter();

            // The latest unlocked chapter that isn't finished always opens on the current beat.
            // For example, currentBeat 3 in a chapter with 5 beats selects index 3.
            if (latestUnlockedChapter != null && latestUnlockedChapter.Id == selectedChapter.Id && currentBeat < selectedChapter.StoryBeatCount)
            {
                selectedBeatIndex = currentBeat;
                selectedBeatIndex = Mathf.Clamp(selectedBeatIndex, 0, storymapComponents.Count - 1);
                storyBeat = storymapComponents[selectedBeatIndex];
            }
            else if (currentBeat < selectedChapter.StoryBeatCount)
            {
                // An older, unfinished chapter jumps to the progress point only during a replay
                // session and otherwise keeps the previous selection. The clamp keeps the index in
                // range, so 7 with 5 components becomes 4.
                selectedBeatIndex = isReplay ? currentBeat : selectedBeatIndex;
                selectedBeatIndex = Mathf.Clamp(selectedBeatIndex, 0, storymapComponents.Count - 1);
                storyBeat = storymapComponents[selectedBeatIndex];
            }
            else
            {
                // A finished chapter selects the index past the last beat, which is the
                // next-chapter entry. When no such entry exists, the last beat is used instead.
                selectedBeatIndex = selectedChapter.StoryBeatCount;

                if (storyMapChapter != null)
                {
                    storyBeat = storyMapChapter;
                }
                else
                {
                    storyBeat = storymapComponents[storymapComponents.Count - 1];
                }
            }
        }

        // The count is capped at the total. For example, currentBeat 5 of 5 shows "5 / 5" rather
        // than "6 / 5".
        chapterHeader.text = string.Format("{0} - {1} / {2}", Localization.GetLocaText(Utils.GetLocaId(selectedChapter), null), Mathf.Min(currentBeat + 1, selectedChapter.StoryBeatCount), selectedChapter.StoryBeatCount);
        // Forces a layout pass so element positions are current before any scrolling.
        Canvas.ForceUpdateCanvases();
        
        // Coroutines can't start on an inactive object; in that case OnEnable applies the
        // selection later.
        if (gameObject.activeInHierarchy)
        {
            OnStorymapComponentSelected(storyBeat);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // storyBeat is still null before the first properties are set, and
        // OnStorymapComponentSelected returns early on null.
        OnStorymapComponentSelected(storyBeat);
    }

    private void OnStorymapComponentSelected(IStoryMapComponent beat)
    {
        if (beat == null)
        {
            return;
        }

        selectedBeatIndex = beat.IndexInStorymap;

        for (int i = 0; i < storymapComponents.Count; i++)
        {
            // Marks only beats whose index matches as selected, and points storyBeat at the
            // matching one.
            storymapComponents[i].Selected = storymapComponents[i].IndexInStorymap == beat.IndexInStorymap;
           
            if (storymapComponents[i].Selected)
            {
                storyBeat = storymapComponents[i];
            }
        }

        // The next-chapter entry takes part only while it is active in the hierarchy.
        if (storyMapChapter != null && storyMapChapter.gameObject.activeInHierarchy)
        {
            storyMapChapter.Selected = storyMapChapter.IndexInStorymap == beat.IndexInStorymap;
            
            if (storyMapChapter.Selected)
            {
                storyBeat = storyMapChapter;
            }
        }

        // An unlocked chapter entry shows the next-chapter blocker texts, and an unlocked beat
        // shows its played or unplayed text. A locked entry at the progress point shows locked
        // texts, or coming-soon texts for the game's final blocker. Any other locked entry shows
        // hidden texts.
        if (beat.IsUnlocked())
        {
            if (beat is StoryMapChapterComponent)
            {
                narrativeHeaderText.text = Localization.GetLocaText(string.Format("{0}.next.chapter.blocker", Utils.GetLocaId(selectedChapter)));
                narrativeContentText.text = Localization.GetLocaText(string.Format("{0}.next.chapter.blocker.description", Utils.GetLocaId(selectedChapter)));
            }
            else
            {
                narrativeHeaderText.text = Localization.GetLocaText(Utils.GetLocaId(selectedChapter, string.Format("{0}", beat.IndexInStorymap)));
                // With currentBeat 3, beat 2 uses the "played" key and beat 3 uses "unplayed".
                narrativeContentText.text = Localization.GetLocaText(Utils.GetLocaId(selectedChapter, string.Format("{0}.{1}", beat.IndexInStorymap, (currentBeat > beat.IndexInStorymap ? "played" : "unplayed"))));
            }
        }
        else
        {
            if (currentBeat == beat.IndexInStorymap)
            {
                narrativeHeaderText.text = Localization.GetLocaText(Utils.GetLocaId(selectedChapter, string.Format("{0}.locked", beat.IndexInStorymap)));
                narrativeContentText.text = Localization.GetLocaText("ui.storymap.beat.content.locked");

                if (beat is StoryMapChapterComponent && StoryMapChapterComponent.IsFinalBlockerInTheGame(selectedChapter))
                {
                    narrativeHeaderText.text = Localization.GetLocaText("coming.soon");
                    narrativeContentText.text = Localization.GetLocaText("coming.soon.text");
                }
            }
            else
            {
                narrativeHeaderText.text = Localization.GetLocaText("ui.storymap.beat.header.hidden");
                narrativeContentText.text = Localization.GetLocaText("ui.storymap.beat.content.hidden");
            }
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScrollTo(beat));
        }
    }

    public IEnumerator ScrollTo(IStoryMapComponent beat)
    {
        // Rebuilds the content layout so the target's position is current before focusing.
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRectManager.ScrollRect.content);
        Canvas.ForceUpdateCanvases();
        //workaround for the normalized position to be overwritten
        yield return null;
        scrollRectManager.FocusOnElement(beat.RectTransform, enteringScreen ? 0f : scrollToDuration);
        enteringScreen = false;
    }

    private void Populate()
    {
        // Components are reused. Missing ones are instantiated from the template, and surplus ones
        // are destroyed from the front of the list.
        if (selectedChapter.StoryBeatCount > storymapComponents.Count)
        {
            while (storymapComponents.Count < selectedChapter.StoryBeatCount)
            {
                StoryMapComponent storymapComponent = Instantiate(templateStorybeat);
                // Passing false keeps the template's local layout values instead of its world
                // position.
                storymapComponent.transform.SetParent(scrollRectManager.ScrollRect.content, false);

                storymapComponents.Add(storymapComponent);
            }
        }
        else
        {
            while (storymapComponents.Count > selectedChapter.StoryBeatCount)
            {
                Destroy(storymapComponents[0].gameObject);
                storymapComponents.RemoveAt(0);
            }
        }

        // Runs after the beats are created so the chapter entry can be moved behind them as the
        // last sibling.
        SetupNextChapter();

        ReorderableListStoryBeat storyBeats = selectedChapter.StoryBeats;

        //Setup beats
        for (int i = 0; i < storyBeats.Count; i++)
        {
            // Clears the reused component's previous setup before it is given the new beat.
            storymapComponents[i].Dispose();
            storymapComponents[i].Setup(selectedChapter, i, storyBeats[i]);
            storymapComponents[i].gameObject.SetActive(true);
        }
    }

    private void SetupNextChapter()
    {
        bool isFinalBlockerInTheGame = StoryMapChapterComponent.IsFinalBlockerInTheGame(selectedChapter);
        Chapter nextChapter = ChaptersConfig.GetNextChapter(selectedChapter);

        if (storyMapChapter == null)
        {
            // The game's final chapter gets no trailing entry, and an existing entry is destroyed
            // when that chapter is selected.
            if (!isFinalBlockerInTheGame)
            {
                storyMapChapter = Instantiate(templateChapter);
                storyMapChapter.transform.SetParent(scrollRectManager.ScrollRect.content, false);
            }
        }
        else
        {
            if (isFinalBlockerInTheGame)
            {
                Destroy(storyMapChapter.gameObject);
                storyMapChapter = null;
            }
        }

        if (storyMapChapter != null)
        {
            storyMapChapter.gameObject.SetActive(true);
            // Keeps the chapter entry after all the beats in the scroll content.
            storyMapChapter.transform.SetAsLastSibling();
            storyMapChapter.Dispose();
            storyMapChapter.gameObject.SetActive(true);
            storyMapChapter.Setup(nextChapter, selectedChapter);
        }
    }
}

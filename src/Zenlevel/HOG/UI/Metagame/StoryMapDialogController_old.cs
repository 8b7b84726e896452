/*
 * Shows the selected chapter of the story as a horizontally scrolling row of beat elements. It
 * also lets the player step to the neighbouring chapters. OnPropertiesSet picks the chapter,
 * falling back to the latest unlocked one. It rebuilds the row through Populate only when the
 * chapter changed, then calls Refresh. Refresh re-reads the player's progress value for that
 * chapter into currentBeat and updates each element's cleared state. Signals keep the view
 * current: transactions trigger a refresh, unlocks fill a beat, and restrictions lock scrolling.
 * Each frame, LateUpdate shows a home button on the side where the current beat has left the
 * screen, and it moves a parallax background.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Config;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.Loca;
using Zenlevel.HOG.RestrictionSystem;

namespace Zenlevel.HOG.UI.Metagame
{
    public class StoryMapDialogController_old : ADialogScreenController<StoryMapDialogProperties>
    {
        [SerializeField] private Text selectedChapterName;
        [SerializeField] private ScrollRectManager scrollRectManager;
        [SerializeField] private StoryBeatComponent storyBeatPrefab;
        [SerializeField] private UnlockBeatComponent unlockBeatPrefab;
        [SerializeField] private ChapterUnlockComponent unlockChapterPrefab;
        [SerializeField] private LayoutGroup StoryBeatContainerPrefab;
        [SerializeField] private Button previousChapterButton;
        [SerializeField] private Button nextChapterButton;
        [SerializeField] private StoryMapBlocker blocker;
        [SerializeField] private GameObject homeButtonLeft;
        [SerializeField] private GameObject homeButtonRight;
        [SerializeField] private GameObject backgroundElement;
        [SerializeField] private float backgroundScrollSpeed;
        [SerializeField] private float bgZOffset = 15f;
        /// <summary>
        /// One entry per beat index, added in beat order by Populate.
        /// </summary>
        private List<StoryBeatComponent> storyBeatComponents;
        /// <summary>
        /// Kept parallel to storyBeatComponents: Populate adds null when a beat has no unlock item,
        /// so CenterBeat can read both lists with the same beat index.
        /// </summary>
        private List<UnlockBeatComponent> unlockBeatComponents;
        private ChapterUnlockComponent chapterUnlock;
        /// <summary>
        /// Holds the chapter id the row was last built for; -1 makes the next OnPropertiesSet
        /// rebuild it.
        /// </summary>
        private int previousSelectedChapterId;

        /// <summary>
        /// Multicast delegates that Populate fills with every created beat element, so one drag on
        /// the scroll view reaches them all.
        /// </summary>
        private StoryMapDialogController_old.OnStartDrag OnStartDragDelegate;
        private StoryMapDialogController_old.OnStopDrag OnStopDragDelegate;
        private Chapter selectedChapter;
        private Chapter nextChapter;
        private List<ChapterListEntry> chapters;
        /// <summary>
        /// Scroll target set by Populate: the position of the current beat among all created
        /// elements, minus 3, floored at 0.
        /// </summary>
        private int index;
        private List<UIRegistryComponent> uiRegistryComponents = new List<UIRegistryComponent>();

        private delegate void OnStartDrag();
        private delegate void OnStopDrag();

        /// <summary>
        /// The player's inventory value for the selected chapter item, compared against beat
        /// indexes; it equals StoryBeatCount when the chapter is finished.
        /// </summary>
        private int currentBeat;

        public override void AddListeners()
        {
            Signals.Get<OnStorybeatUnlocked>().AddListener(OnUnlock);
            Signals.Get<RestrictionChangedSignal>().AddListener(OnRestrictionChanges);
            Signals.Get<TransactionSuccesfulSignal>().AddListener(OnTransaction);
            Signals.Get<CenterOnBeatIndexSignal>().AddListener(ScrollTo);
        }

        /// <summary>
        /// Removes exactly the four handlers that AddListeners registers.
        /// </summary>
        public override void RemoveListeners()
        {
            Signals.Get<OnStorybeatUnlocked>().RemoveListener(OnUnlock);
            Signals.Get<RestrictionChangedSignal>().RemoveListener(OnRestrictionChanges);
            Signals.Get<TransactionSuccesfulSignal>().RemoveListener(OnTransaction);
            Signals.Get<CenterOnBeatIndexSignal>().RemoveListener(ScrollTo);
        }

        /// <summary>
        /// Refreshes on purchases only while the dialog is visible; the next OnPropertiesSet
        /// refreshes otherwise.
        /// </summary>
        private void OnTransaction(Transaction arg1)
        {
            if (IsVisible)
            {
                Refresh();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The object is active here, so ScrollTo defers centering by one frame through its
            // coroutine.
            ScrollTo(currentBeat);
        }


        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            // Later navigation and CurrentChapterIndex rely on this list's order.
            chapters = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items;

            // Both navigation buttons start hidden; ToggleNavigationButtons or chapter navigation
            // shows them.
            previousChapterButton.gameObject.SetActive(false);
            nextChapterButton.gameObject.SetActive(false);
            selectedChapter = ChaptersConfig.GetSelectedChapter();
            if (selectedChapter == null)
            {
                // With no stored selection, the latest unlocked chapter is taken and stored. If
                // that is also null, SelectedChapterId keeps its earlier value.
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

            // populate if list is null or we have no beats in list or we are loading another chapter
            if (storyBeatComponents == null || storyBeatComponents.Count == 0 || previousSelectedChapterId != properties.SelectedChapterId || previousSelectedChapterId == -1)
            {
                Populate();
                // Forces the layout groups to place the new elements, so the centering below reads
                // real positions.
                Canvas.ForceUpdateCanvases();
                ScrollTo(currentBeat);
            }

            Refresh();
        }

        /// <summary>
        /// Unregisters every registry component collected by AddStoryBeat and AddUnlockBeat before
        /// Populate destroys their objects.
        /// </summary>
        private void UnregisterUIElements()
        {
            for (int i = 0; i < uiRegistryComponents.Count; i++)
            {
                uiRegistryComponents[i].Unregister();
            }
        }


        /// <summary>
        /// Each beat gets its own container under the scroll content; CenterBeat focuses on this
        /// container, not on the beat itself. Passing false keeps layout-local coordinates.
        /// </summary>
        private LayoutGroup AddContainer()
        {
            var newBeatContainer = UnityEngine.Object.Instantiate(StoryBeatContainerPrefab);
            newBeatContainer.transform.SetParent(scrollRectManager.ScrollRect.content, false);
            return newBeatContainer;
        }

        private StoryBeatComponent AddStoryBeat(LayoutGroup container, int index)
        {
            var storyBeatComponent = UnityEngine.Object.Instantiate(storyBeatPrefab);
            // The name doubles as the registry ElementId, e.g. index 2 gives
            // "storymap_storybeat_2_location".
            storyBeatComponent.name = string.Format("storymap_storybeat_{0}_location", index);
            UIRegistryComponent component = storyBeatComponent.GetComponent<UIRegistryComponent>();
            if (component != null)
            {
                component.ElementId = storyBeatComponent.name;
                component.Register();
                uiRegistryComponents.Add(component);
            }
            // Populate nulls these delegates before rebuilding, so handlers of destroyed beats are
            // dropped.
            OnStartDragDelegate += storyBeatComponent.OnStartDrag;
            OnStopDragDelegate += storyBeatComponent.OnStopDrag;
            storyBeatComponent.transform.SetParent(container.transform, false);
            storyBeatComponents.Add(storyBeatComponent);
            return storyBeatComponent;
        }

        private UnlockBeatComponent AddUnlockBeat(LayoutGroup container, int index)
        {
            var unlockBeatComponent = UnityEngine.Object.Instantiate(unlockBeatPrefab);
            // Same naming as story beats with an "_unlock" suffix, e.g.
            // "storymap_storybeat_2_unlock".
            unlockBeatComponent.name = string.Format("storymap_storybeat_{0}_unlock", index);
            UIRegistryComponent component = unlockBeatComponent.GetComponent<UIRegistryComponent>();
            if (component != null)
            {
                component.ElementId = unlockBeatComponent.name;
                component.Register();
                uiRegistryComponents.Add(component);
            }
            OnStartDragDelegate += unlockBeatComponent.OnStartDrag;
            OnStopDragDelegate += unlockBeatComponent.OnStopDrag;
            unlockBeatComponent.transform.SetParent(container.transform, false);
            unlockBeatComponents.Add(unlockBeatComponent);
            return unlockBeatComponent;
        }

        /// <summary>
        /// Returns null unless a later chapter exists in the list and its unlock item is found in
        /// the item database.
        /// </summary>
        private ChapterUnlockComponent AddChapterUnlock(int currentChapterIndex)
        {
            ChapterUnlockComponent component = null;
            if(chapters.Count > currentChapterIndex + 1)
            {
                nextChapter = chapters[currentChapterIndex + 1].Chapter;
                Unlock unlock;
                if (nextChapter != null && ModelManager.Instance.ItemDatabase.TryGetItemById(nextChapter.UnlockedByItemId, out unlock))
                {
                    component = UnityEngine.Object.Instantiate(unlockChapterPrefab);
                    component.transform.SetParent(scrollRectManager.ScrollRect.content, false);
                    UIRegistryComponent c = component.GetComponent<UIRegistryComponent>();
                    c.ElementId = unlock.ItemName;
                    c.Register();
                    // currentChapterIndex + 2 is the 1-based number of the next chapter: index 0,
                    // shown as chapter 1, gives 2. The flag says whether the current chapter is
                    // finished.
                    component.Setup(unlock, currentChapterIndex + 2, currentBeat == selectedChapter.StoryBeatCount);
                }
            }
            return component;
        }

        /// <summary>
        /// A beat counts as cleared when it comes before currentBeat or the whole chapter is done;
        /// e.g. with 5 beats and currentBeat 2, only beats 0 and 1 are cleared.
        /// </summary>
        private bool IsBeatCleared(int index, int currentBeat)
        {
            return index < currentBeat || currentBeat == selectedChapter.StoryBeatCount;
        }


        private void Refresh()
        {
            // Leaves the UI untouched if the chapter id cannot be resolved.
            if (!ModelManager.Instance.ItemDatabase.TryGetItemById(properties.SelectedChapterId, out selectedChapter))
            {
                return;
            }
            currentBeat = (int)ModelManager.Instance.Player.GetItemValue(selectedChapter.Id, PlayerInventoryType.Inventory);

            StoryBeat storyBeat;
            selectedChapter.TryGetStoryBeatConfigByIndex(currentBeat, out storyBeat);

            for (int i = 0; i < storyBeatComponents.Count; i++)
            {
                storyBeatComponents[i].Refresh(IsBeatCleared(i, currentBeat));
            }

            for (int i = 0; i < unlockBeatComponents.Count; i++)
            {
                // Null slots mark beats without an unlock step.
                if(unlockBeatComponents[i] != null)
                {
                    unlockBeatComponents[i].Refresh();
                }
            }
            if(chapterUnlock != null)
            {
                chapterUnlock.Refresh(currentBeat == selectedChapter.StoryBeatCount);
            }
        }

        /// <summary>
        /// Tears down and rebuilds the whole row for properties.SelectedChapterId. It also updates
        /// currentBeat and index, and places the chapter-unlock element last.
        /// </summary>
        private void Populate()
        {
            UnregisterUIElements();
            if (selectedChapter == null)
            {
                previousSelectedChapterId = -1; // force populate
            }
            else
            {
                previousSelectedChapterId = selectedChapter.Id;
            }

            storyBeatComponents = new List<StoryBeatComponent>();
            unlockBeatComponents = new List<UnlockBeatComponent>();

            // Removes the old elements before new ones are instantiated into the same content.
            Utils.ClearListContent(scrollRectManager.ScrollRect.content);
            OnStartDragDelegate = null;
            OnStopDragDelegate = null;

            if (ModelManager.Instance.ItemDatabase.TryGetItemById(properties.SelectedChapterId, out selectedChapter))
            {
                currentBeat = (int)ModelManager.Instance.Player.GetItemValue(selectedChapter.Id, PlayerInventoryType.Inventory);
                var currentChapterIndex = CurrentChapterIndex();

                // Chapter numbers shown to the player are 1-based: list index 0 fills %name% with
                // "1".
                selectedChapterName.text = Localization.GetLocaText("storymap.chapter.title", new KeyValuePair<string, string>("%name%", (currentChapterIndex + 1).ToString()));

                // generate ui
                var storyBeatIndex = 0;
                // For each beat, an optional unlock element and then the story beat element are
                // added. Scroll content children therefore alternate wherever unlock items exist.
                for (int i = 0; i < selectedChapter.StoryBeatCount; i++)
                {
                    StoryBeat storyBeat;
                    if (selectedChapter.TryGetStoryBeatConfigByIndex(i, out storyBeat))
                    {
                        //Unlock beat
                        Unlock unlock;
                        if (ModelManager.Instance.ItemDatabase.TryGetItemById(storyBeat.UnlockedByItemId, out unlock))
                        {
                            var newBeatContainer = AddContainer();
                            var unlockBeat = AddUnlockBeat(newBeatContainer, i);
                            unlockBeat.Setup(unlock, storyBeat, selectedChapter, i);
                            storyBeatIndex++;
                        }
                        else 
                        {
                            unlockBeatComponents.Add(null);
                        }

                        //Story beat
                        var newStoryBeatContainer = AddContainer();
                        var storyBeatComponent = AddStoryBeat(newStoryBeatContainer, i);
                        storyBeatComponent.Setup(storyBeat, selectedChapter, IsBeatCleared(i, currentBeat), i);
                        // Announces the current beat as selected only if it is already unlocked.
                        if (currentBeat == i && storyBeat.IsUnlocked())
                        {
                            Signals.Get<StoryBeatSelectedSignal>().Dispatch(storyBeatComponent);
                        }
                        storyBeatIndex++;

                        // Example: beats 0 and 1 both have unlock elements and currentBeat is 1.
                        // The count reaches 4 after beat 1's story element, so index becomes 1.
                        if (currentBeat == i)
                        {
                            index = (storyBeatIndex - 3);
                            if (index < 0) index = 0;
                        }
                    }
                }

                // add chapter unlock
                chapterUnlock = AddChapterUnlock(currentChapterIndex);

            }
            // Runs even when the chapter lookup failed, passing whatever selectedChapter holds.
            blocker.Setup(selectedChapter);
        }

        /// <summary>
        /// Unity cannot start coroutines on inactive objects, so an inactive dialog centers
        /// instantly instead.
        /// </summary>
        private void ScrollTo(int index, float time = 0f)
        {
            if(gameObject.activeInHierarchy)
            {
                StartCoroutine(ScrollToRoutine(index, time));
            } else
            {
                CenterBeat(index, 0f);
            }
        }

        private IEnumerator ScrollToRoutine(int index, float time)
        {
            // Waits one frame so layout changes made this frame are applied before centering.
            yield return null;
            CenterBeat(index, time);
            // Both home buttons are hidden after centering; LateUpdate shows them again if the
            // current beat is still off screen.
            homeButtonLeft.SetActive(false);
            homeButtonRight.SetActive(false);
        }

        public void OnUnlock(Unlock unlock)
        {
            // Matches the unlocked item against each story beat's unlocking item id and fills the
            // first match.
            var beat = storyBeatComponents.Find(e => e.StoryBeat.UnlockedByItemId == unlock.Id);
            if (beat != null)
            {
                beat.Fill();
            }

            // Scrolls back to the current beat unless index already points at the last content
            // child.
            if (index < scrollRectManager.ScrollRect.content.childCount - 1)
            {
                SrollToLastBeat();
            }
        }

        public void ToggleNavigationButtons()
        {
            // Each button flips its own state and is shown only if a chapter exists in that
            // direction.
            previousChapterButton.gameObject.SetActive(!previousChapterButton.gameObject.activeInHierarchy && CurrentChapterIndex() > 0);
            nextChapterButton.gameObject.SetActive(!nextChapterButton.gameObject.activeInHierarchy && CurrentChapterIndex() < chapters.Count - 1);
        }

        public void OpenChapterSelection()
        {
            ASingleton<UIManager>.Instance.OpenDialog("ChapterSelectionDialog");
        }

        int CurrentChapterIndex()
        {
            // Returns -1 when no chapter is selected or it is not in the list.
            return chapters.FindIndex(e => selectedChapter != null && e.ChapterId == selectedChapter.Id);
        }

        public void NextChapter()
        {
            if (CurrentChapterIndex() < chapters.Count - 1)
            {
                Sequence s = DOTween.Sequence();
                // Duration scales with the distance to the right edge: at normalized position 0.3
                // it is (1 - 0.3 + 0.1) / 4 = 0.2 seconds.
                float time = Math.Abs(1f - scrollRectManager.ScrollRect.horizontalNormalizedPosition + 0.1f) / 4f;

                scrollRectManager.ScrollTo(scrollRectManager.ScrollRect.content.childCount - 1, time);
                s.AppendInterval(time);
                // Runs after the scroll to the end has had time to finish, then swaps in the next
                // chapter.
                s.AppendCallback(() =>
				{
					// set navigation
					var currentIndex = CurrentChapterIndex();
					currentIndex++;
		            // The clamp keeps the index valid even if the selection changed during the
		            // delay.
		            currentIndex = Mathf.Clamp(currentIndex, 0, chapters.Count - 1);
				    properties.SelectedChapterId = chapters[currentIndex].ChapterId;
				    ChaptersConfig.SetSelectedChapter(chapters[currentIndex].Chapter);
				    nextChapterButton.gameObject.SetActive(currentIndex < chapters.Count - 1);
				    previousChapterButton.gameObject.SetActive(currentIndex > 0);

		            Populate();
				    Canvas.ForceUpdateCanvases();
				    // The new chapter starts from the left edge, then animates toward index. Both
				    // ScrollTo calls defer one frame and run in call order.
				    scrollRectManager.ScrollRect.horizontalNormalizedPosition = 0;
				    ScrollTo(0, 0);
				    ScrollTo(index, 0.25f);
                });
            }
        }

        public void PreviousChapter()
        {
            if (CurrentChapterIndex() > 0)
            {
                Sequence s = DOTween.Sequence();
                // Uses the same duration formula as NextChapter, although this scroll heads to the
                // first child.
                float time = Math.Abs(1f - scrollRectManager.ScrollRect.horizontalNormalizedPosition + 0.1f) / 4f;

                scrollRectManager.ScrollTo(0, time);
                s.AppendInterval(time);
                // After the scroll to the start, the previous chapter is built and shown from its
                // right end.
                s.AppendCallback(() =>
                {
                    var currentIndex = CurrentChapterIndex();
                    currentIndex--;
                    currentIndex = Mathf.Clamp(currentIndex, 0, chapters.Count - 1);
                    properties.SelectedChapterId = chapters[currentIndex].ChapterId;
                    ChaptersConfig.SetSelectedChapter(chapters[currentIndex].Chapter);
                    previousChapterButton.gameObject.SetActive(currentIndex > 0);
                    nextChapterButton.gameObject.SetActive(currentIndex < chapters.Count - 1);

                    Populate();
                    Canvas.ForceUpdateCanvases();
                    scrollRectManager.ScrollRect.horizontalNormalizedPosition = 1;
                    // The child count exceeds the beat count, so CenterBeat clamps it to the
                    // chapter's last beat.
                    ScrollTo(scrollRectManager.ScrollRect.content.childCount - 1);
                    ScrollTo(index, time);
                });
            }
        }

        /// <summary>
        /// Forwards the scroll view's drag end to every beat element subscribed in Populate.
        /// </summary>
        public void OnEndDrag()
        {
            if (OnStopDragDelegate != null)
            {
                OnStopDragDelegate.Invoke();
            }
        }

        public void OnBeginDrag()
        {
            if (OnStartDragDelegate != null)
            {
                OnStartDragDelegate.Invoke();
            }
			// Any drag also closes open tooltips.
			Signals.Get<DismissAllTooltipsSignal>().Dispatch(true);
        }

        /// <summary>
        /// Clamps beatIndex to the last beat and returns on an empty row or a negative index. It
        /// then focuses the story beat's container, or the unlock element's container if that beat
        /// is still locked.
        /// </summary>
        public void CenterBeat(int beatIndex, float time)
        {
            if (selectedChapter == null) return;
            if (beatIndex >= selectedChapter.StoryBeatCount)
            {
                beatIndex = selectedChapter.StoryBeatCount - 1;
            }
            if (storyBeatComponents.Count == 0 || beatIndex < 0) return;

            RectTransform element;
            if (storyBeatComponents[beatIndex].StoryBeat.IsUnlocked())
            {
                element = storyBeatComponents[beatIndex].transform as RectTransform;
            }
            else
            {
                element = unlockBeatComponents[beatIndex].transform as RectTransform;
            }
           scrollRectManager.FocusOnElement(element.parent as RectTransform, time);
        }

        /// <summary>
        /// Animates back to the player's current beat over half a second.
        /// </summary>
        public void SrollToLastBeat()
        {
            CenterBeat(currentBeat, 0.5f);
        }

        void LateUpdate()
        {
            // Skipped when currentBeat equals the beat count, i.e. the chapter is finished, so the
            // buttons keep their last state.
            if (storyBeatComponents != null && storyBeatComponents.Count > 0 && currentBeat < storyBeatComponents.Count)
            {
                RectTransform tf = storyBeatComponents[currentBeat].transform as RectTransform;
                // Projects the centre of the current beat's rect to screen pixels. Negative x
                // means it is off the left edge; x beyond pixelWidth means it is off the right
                // edge.
                Vector3 screenSpace = ASingleton<UIManager>.Instance.UICamera.WorldToScreenPoint(tf.transform.TransformPoint(tf.rect.center));
                homeButtonLeft.SetActive(screenSpace.x < 0);
                homeButtonRight.SetActive(screenSpace.x > ASingleton<UIManager>.Instance.UICamera.pixelWidth);
            }
            if (backgroundElement != null)
            {
                // Background x follows the content's world x scaled by backgroundScrollSpeed, with
                // y fixed at 0 and z at bgZOffset.
                backgroundElement.transform.position = new Vector3(scrollRectManager.ScrollRect.content.position.x * backgroundScrollSpeed, 0, bgZOffset);
            }
        }

        void OnRestrictionChanges(RestrictableFeature feature, bool isRestricted)
        {
            if(feature == RestrictableFeature.ScrollStoryMap)
            {
                // Only the ScrollStoryMap restriction is handled; while it applies, horizontal
                // dragging is turned off.
                scrollRectManager.ScrollRect.horizontal = !isRestricted;
            }
        }
        /// <summary>
        /// Stores the new selection. Only forceUpdate rebuilds the row: the -1 makes
        /// OnPropertiesSet repopulate even if the id matches.
        /// </summary>
        void OnNavigateToChapter(Chapter chapter, bool forceUpdate)
        {
            properties.SelectedChapterId = chapter.Id;
            ChaptersConfig.SetSelectedChapter(chapter);

            if(forceUpdate)
            {
                previousSelectedChapterId = -1;
                OnPropertiesSet(); //force Populate()
            }
        }
    }
}

/*
 * Builds the chapter list dialog. The first time its properties are set, it clones the button
 * template once for each configured chapter into the scroll content. Each later call only
 * refreshes the existing buttons, so download and unlock state stay current. Choosing a chapter
 * stores it as the selected chapter and navigates to the story map.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Config;
using DG.Tweening;
using UnityEngine;

namespace Zenlevel.HOG.UI.Metagame
{
    public class ChapterSelectionDialogController : ADialogScreenController
    {
        [SerializeField]
        private ChapterButtonComponent buttonTemplate;

        [SerializeField]
        private ScrollRectManager scrollRect;

        private List<ChapterButtonComponent> chapters;

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            // chapters stays null until the first call, and that alone decides between creating
            // and refreshing.
            if (chapters == null)
            {
                CreateChapters();
            }
            else
            {
                RefreshChapters();
            }
        }

        private void CreateChapters()
        {
            chapters = new List<ChapterButtonComponent>();

            ChapterListConfig tmpChapterList = ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters;

            for (int i = 0; i < tmpChapterList.Count; i++)
            {
                ChapterButtonComponent tmpButton = Instantiate(buttonTemplate);
                tmpButton.Setup(tmpChapterList[i].Chapter);
                chapters.Add(tmpButton);
                // Passing false for worldPositionStays keeps the template's local layout values
                // under the scroll content.
                tmpButton.transform.SetParent(scrollRect.ScrollRect.content, false);
                tmpButton.gameObject.SetActive(true);
                tmpButton.NavigateToChapter += OnNavigateToChapter;
            }
        }

        private void OnNavigateToChapter(Inventory.Items.Chapter chapter)
        {
            ChaptersConfig.SetSelectedChapter(chapter);
            Messaging.Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Storymap);
        }

        private void RefreshChapters()
        {
            for (int i = 0; i < chapters.Count; i++)
            {
                chapters[i].Refresh();
            }
        }
    }
}

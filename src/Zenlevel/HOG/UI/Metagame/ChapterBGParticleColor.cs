/*
 * Tints the required ParticleSystem's start colour with the current chapter's gradient. It
 * subscribes to the chapter-change and game-ready signals in Awake and unsubscribes in OnDestroy.
 * When the game is ready it applies the selected chapter, and a null chapter falls back to the
 * latest unlocked one. The chapter is matched by id in the narrative config's chapter list, and
 * nothing changes when no entry matches.
 */
using UnityEngine;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.UI.Loading;

namespace Zenlevel.HOG.UI.Metagame
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ChapterBGParticleColor : MonoBehaviour
    {
        private ParticleSystem ps;

        void Awake()
        {
            ps = GetComponent<ParticleSystem>();

            Signals.Get<ChapterChangeSignal>().AddListener(OnChapterChange);
            Signals.Get<GameReadyToBeginSignal>().AddListener(OnGameReadyToBegin);
        }

        void OnGameReadyToBegin()
        {
            OnChapterChange(ChaptersConfig.GetSelectedChapter());
        }

        void OnChapterChange(Chapter chapter)
        {
            if(chapter == null)
            {
                chapter = ChaptersConfig.GetLatestUnlockedChapter();
            }

            ChapterListEntry chapterEntry = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items.Find(e => e.Chapter.Id == chapter.Id);
            if(chapterEntry != null)
            {
                // The MainModule value forwards assignments to the particle system, so setting
                // startColor through this local copy takes effect.
                var main = ps.main;
                main.startColor = chapterEntry.ChapterGradient;
            }
        }

        void OnDestroy()
        {
            Signals.Get<ChapterChangeSignal>().RemoveListener(OnChapterChange);
            Signals.Get<GameReadyToBeginSignal>().RemoveListener(OnGameReadyToBegin);
        }
    }
}

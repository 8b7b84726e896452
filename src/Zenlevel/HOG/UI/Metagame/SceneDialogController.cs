/*
 * Builds the story map dialog. It creates one bead per configured chapter along a strip and one
 * scene card per location in the scroll view, and reuses beads and cards made on earlier openings.
 * Selecting a bead, by a tap or by the simulated click at the end of setup, shrinks the previous
 * bead, shows only that chapter's scenes, stores the choice in the chapters config and grows the
 * new bead. Scene cards report taps back here so that the other cards shrink.
 */
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI.Storymap;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
		public class SceneDialogController : ADialogScreenController
		{
				[SerializeField]
				protected ScrollRectManager scrollRectManager = null;
				[SerializeField]
				protected Image backgroundImage = null;

				[SerializeField]
				protected SceneComponent scenePrefab = null;
				[SerializeField]
				protected ChapterBeadComponent chapterBeadPrefab = null;
				[SerializeField]
				protected Image separatorPrefab = null;
				[SerializeField]
				protected RectTransform beadsContainer = null;

				/// <summary>
				/// Chapter of the bead currently grown; it stays null until the first bead
				/// selection, so there is then no previous bead to shrink.
				/// </summary>
				protected Chapter selectedChapter = null;
				protected System.Collections.Generic.List<ChapterBeadComponent> chapterBeads = new System.Collections.Generic.List<ChapterBeadComponent>();
				protected System.Collections.Generic.List<SceneComponent> scenesComponents = new System.Collections.Generic.List<SceneComponent>();

				/// <summary>
				/// Maps each chapter id to the location ids shown under that chapter, read from the
				/// chapters config during setup.
				/// </summary>
				private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> locations;

				protected override void OnPropertiesSet()
				{
						base.OnPropertiesSet();

						//we found, lolcally, the last chapter played
						ChapterListConfig chapters = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters;
						// Index of the bead to select at the end; it stays 0 when no chapter
						// qualifies.
						int indexOfCurrentChapterWithPlayer = 0;

						for (int i = 0; i < chapters.Count; ++i)
						{
								// Beads are matched by chapter id, so reopening the dialog updates
								// the existing beads instead of adding duplicates.
								var chapterBead = chapterBeads.Find(x => x.Chapter.Id == chapters[i].ChapterId);
								if (chapterBead == null)
								{
										chapterBead = Instantiate(chapterBeadPrefab);
										chapterBead.gameObject.SetActive(true);
										chapterBead.transform.SetParent(beadsContainer, false);
										chapterBeads.Add(chapterBead);
										// A separator follows each new bead except the last
										// chapter's, so four chapters get three separators.
										if (i < chapters.Count - 1)
										{
												Image separator = Instantiate(separatorPrefab);
												separator.transform.SetParent(beadsContainer, false);
												separator.gameObject.SetActive(true);
										}
								}
								chapterBead.Setup(chapters[i].Chapter, i + 1, OnChapterBeadClick);
								// With no stored selection, each unlocked chapter overwrites the
								// index, so it ends on the last unlocked one: chapters 1 to 3
								// unlocked and chapter 4 locked give index 2. With a stored
								// selection, the index follows that chapter's id instead.
								if (Config.ChaptersConfig.GetSelectedChapter() == null && chapterBead.Chapter.IsUnlocked())
										indexOfCurrentChapterWithPlayer = i;
								else if (Config.ChaptersConfig.GetSelectedChapter() != null && chapterBead.Chapter.Id == Config.ChaptersConfig.GetSelectedChapter().Id)
										indexOfCurrentChapterWithPlayer = i;
						}

						locations = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.LocationsByChapter;
						foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<int>> chapter in locations)
						{
								for (int i = 0; i < chapter.Value.Count; ++i)
								{
										Location location;
										// Location ids not found in the item database get no scene
										// card.
										if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(chapter.Value[i], out location))
										{
												var sceneComponent = scenesComponents.Find(x => x.Location.Id == chapter.Value[i]);
												if (sceneComponent == null)
												{
														sceneComponent = Instantiate(scenePrefab);
														sceneComponent.gameObject.SetActive(true);
														sceneComponent.transform.SetParent(scrollRectManager.ScrollRect.content, false);
														scenesComponents.Add(sceneComponent);
												}
												// Every card gets rotation 0 and the chapter key,
												// which OnChapterBeadClick compares to decide
												// visibility.
												sceneComponent.Setup(location, chapter.Key, 0, OnSceneClick);
										}
								}
						}
						// Simulated tap on the chosen bead. Indexing by loop position assumes
						// chapterBeads is in the same order as chapters. If that bead shows its
						// lock icon, this shows the locked tooltip instead of selecting it.
						chapterBeads[indexOfCurrentChapterWithPlayer].OnPointerClick(null);
				}

				private void OnChapterBeadClick(ChapterBeadComponent bead)
				{
						// Only the previously selected bead is shrunk; on the first selection
						// there is none.
						if (selectedChapter != null)
								chapterBeads.Find(x => x.Chapter.Id == selectedChapter.Id).Shrink();

						selectedChapter = bead.Chapter;
						for (int i = 0; i < scenesComponents.Count; ++i)
						{
								// Cards are hidden rather than destroyed, so switching chapters
								// keeps every card for reuse.
								scenesComponents[i].gameObject.SetActive(selectedChapter.Id == scenesComponents[i].ChapterId);
						}
						ChaptersConfig.SetSelectedChapter(selectedChapter);
						bead.Grow();
				}

				private void OnSceneClick(SceneComponent scene)
				{
						for (int i = 0; i < scenesComponents.Count; ++i)
						{
								// Compares Location references, so the tapped card keeps its size
								// while every other card shrinks and hides its play button.
								if (scenesComponents[i].Location != scene.Location)
										scenesComponents[i].Shrink();
						}
				}

				protected override void OnEnable()
				{
						base.OnEnable();
						StartCoroutine(ScrollTo());
				}

				private System.Collections.IEnumerator ScrollTo()
				{
						// Waits one frame, so the scroll runs after this frame's activation and
						// setup rather than inside OnEnable.
						yield return null;
						scrollRectManager.ScrollTo(0, 0f);
				}
		}
}

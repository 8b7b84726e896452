/*
 * Holds the ordered chapter list for chapter and story beat progression and answers progression
 * questions about it. Most lookups are static and reach shared state through singletons: the item
 * database and player inventory from ModelManager, and the active ChaptersConfig from
 * ConfigManager rather than this instance. Unlock queries walk chapters in item database order,
 * while next and previous use the configured list order. The selected chapter is stored as a
 * player inventory value under a fixed item id, written by a transaction and announced by
 * ChapterChangeSignal.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using UnityEngine;

namespace Zenlevel.HOG.Config
{
	/// <summary>
	/// Signal that gets dispatched when the user changes the chapter
	/// </summary>
	public class ChapterChangeSignal : ASignal<Chapter>
	{
	}

	/// <summary>
	/// ScriptableObject storing the configuration for the Chapter / Level System
	/// </summary>
	[CreateAssetMenu (fileName = "ChaptersConfig", menuName = "Configuration/ChaptersConfig")]
	public class ChaptersConfig : ScriptableObject
	{
		[SerializeField]
		private int builtInChaptersUpToIdx;
		public int BuiltInChaptersUpToIdx { get { return this.builtInChaptersUpToIdx; } }

		/// <summary>
		/// The list of <see cref="Chapter"/> / <see cref="StoryBeat"/> to be unlocked
		/// </summary>
		[SerializeField]
		private ChapterListConfig chapters;
		public ChapterListConfig Chapters { get { return this.chapters; } }

		private Dictionary<int, List<int>> locationsByChapter;
		/// <summary>
		/// Built on first read and then cached for the life of the asset. Each location id is kept
		/// only under the first chapter in list order whose story beats use it, and only once per
		/// chapter. Chapters missing from the item database get no entry. Example: chapter A with
		/// beats at locations 5, 7, 5 gives [5, 7], then chapter B with beats at 7, 9 gives [9].
		/// </summary>
		public Dictionary<int,List<int>> LocationsByChapter {
			get {
				if (this.locationsByChapter == null) {
					this.locationsByChapter = new Dictionary<int, List<int>> ();
					for (int idx = 0; idx < this.chapters.Count; idx++) {
						Chapter chapter;
						if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById (this.chapters [idx].ChapterId, out chapter)) {
							List<int> locIds = new List<int> ();
							for (int i = 0; i < chapter.StoryBeatCount; i++) {
								StoryBeat sb;
								if (chapter.TryGetStoryBeatConfigByIndex (i, out sb)) {
									// Set to true when a chapter already in the dictionary lists
									// this location, in which case the location is skipped.
									bool hasToBeAdded = false;
									var dictEnum = this.locationsByChapter.GetEnumerator ();
									while (dictEnum.MoveNext ()) {
										if (dictEnum.Current.Value.Contains (sb.LocationId)) {
											hasToBeAdded = true;
											break;
										}
									}
									if (!hasToBeAdded && !locIds.Contains(sb.LocationId)) {
										locIds.Add (sb.LocationId);
									}
								}
							}
							this.locationsByChapter.Add (chapter.Id, locIds);
						}
					}
				}
				return this.locationsByChapter;
			}
		}

		public static Chapter GetLatestUnlockedChapter ()
		{
			int index;
			return ChaptersConfig.GetLatestUnlockedChapterWithIndex (out index);
		}

		public static Chapter GetLatestUnlockedChapterWithIndex (out int index)
		{
			Chapter latestUnlockedChapter = null;
			var itemDB = ASingleton<ModelManager>.Instance.ItemDatabase;
			var allChapters = itemDB.GetAllItemsOfType<Chapter> (ItemType.Chapter);

			// Stops at the first locked chapter, so later unlocked chapters are ignored. Index
			// ends as the count of leading unlocked chapters, not the returned chapter's position.
			// Example: unlocked, unlocked, locked gives the second chapter and index 2; a locked
			// first chapter gives null and 0.
			index = 0;
			while (index < allChapters.Count) {
				if (allChapters [index].IsUnlocked ()) {
					latestUnlockedChapter = allChapters [index];
				} else {
					break;
				}
				++index;
			}

			return latestUnlockedChapter;
		}

		public static Chapter GetLatestUnlockedChapter (out StoryBeat latestUnlockedStorybeat)
		{
			var chapter = ChaptersConfig.GetLatestUnlockedChapter ();
			var player = ASingleton<ModelManager>.Instance.Player;

			latestUnlockedStorybeat = null;
			StoryBeat storyBeatConfig;
			// The player's inventory value under the chapter's id is used as the story beat index.
			// The beat is returned only if it exists and is unlocked, while the chapter is
			// returned either way.
			if (chapter != null && chapter.TryGetStoryBeatConfigByIndex ((int)player.GetItemValue (chapter.Id, PlayerInventoryType.Inventory), out storyBeatConfig) && storyBeatConfig.IsUnlocked ()) {
				latestUnlockedStorybeat = storyBeatConfig;
			}
			return chapter;
		}

		public static Chapter GetNextChapter (Chapter chapter)
		{
			var currentEntryIndex = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items.FindIndex (e => {
				return e.ChapterId == chapter.Id;
			});
			// A chapter missing from the list gives -1, and the last entry has no successor; both
			// cases return null.
			if (currentEntryIndex >= 0 && currentEntryIndex < ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Count - 1) {
				return ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters[currentEntryIndex + 1].Chapter;
			}

			return null;
		}

		public static Chapter GetPreviousChapter (Chapter chapter)
		{
			var currentEntryIndex = ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items.FindIndex (e => {
				return e.ChapterId == chapter.Id;
			});
			if (currentEntryIndex > 0) {
				return ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters[currentEntryIndex - 1].Chapter;
			}

			return null;
		}

		private const int CURRENT_CHAPTER_ITEM_ID = 413;

		public static void SetSelectedChapter (Chapter chapter)
		{
			var transaction = new Transaction ();
			transaction.Overwrites.Add (new TransactionElement (CURRENT_CHAPTER_ITEM_ID, chapter.Id));
			// Listeners are notified before the transaction is attempted.
			Signals.Get<ChapterChangeSignal> ().Dispatch (chapter);
			ASingleton<TransactionManager>.Instance.AttemptTransaction (transaction);
		}

		public static Chapter GetSelectedChapter ()
		{
			Chapter selectedChapter = null;
			var selectedChapterId = (int)ASingleton<ModelManager>.Instance.Player.GetItemValue (CURRENT_CHAPTER_ITEM_ID, PlayerInventoryType.Inventory);
			// A stored value of zero or less means no chapter is selected.
			if (selectedChapterId <= 0) {
				return null;
			}
			ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById (selectedChapterId, out selectedChapter);
			return selectedChapter;
		}

		public static int GetLatestUnlockedChapterId (out StoryBeat latestUnlockedStorybeat)
		{
			var chapter = ChaptersConfig.GetLatestUnlockedChapter(out latestUnlockedStorybeat);
			// -1 stands for no unlocked chapter.
			return chapter != null ? chapter.Id : -1;
		}
	}
}

using Zenlevel.HOG.Inventory.Items;
using System;
using UnityEngine;

namespace Zenlevel.HOG.Config
{
	/// <summary>
	/// Wrapper class for a list of <see cref="ChapterListEntry"/>
	/// </summary>
	[Serializable]
	public class ChapterListConfig : ReorderableList<ChapterListEntry>
	{
		/// <summary>
		/// Get the <see cref="Chapter"/> that is before the specified one. In the current configuration.
		/// </summary>
		/// <returns>The previous <see cref="Chapter"/> configuration, null if non existing</returns>
		/// <param name="chapterId">The chapter ID that defines the actuall chapter</param>
		public Chapter Previous (int chapterId)
		{
			// Null when chapterId is the first entry or is absent. With duplicate ids, the first
			// match that is not at index 0 wins.
			var count = this.Items.Count;
			for (int i = 0; i < count; i++) {
				if (this.Items [i].ChapterId == chapterId && i != 0) {
					return this.Items [i - 1].Chapter;
				}
			}
			return null;
		}


		/// <summary>
		/// Get the <see cref="Chapter"/>  that is after the specified one. In the current configuration.
		/// </summary>
		/// <returns>The next <see cref="Chapter"/>  configuration, null if non existing</returns>
		public Chapter Next (int chapterId)
		{
			// Null for the last entry or an unknown id. With duplicate ids, the first match that
			// has a successor wins.
			var count = this.Items.Count;
			for (int i = 0; i < count; i++) {
				if (this.Items [i].ChapterId == chapterId && i + 1 < count) {
					return this.Items [i + 1].Chapter;
				}
			}
			return null;
		}

	}
}

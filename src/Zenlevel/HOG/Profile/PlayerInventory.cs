/*
 * Serializable array of one inventory's saved items; its text form lists each non-null item on its
 * own line, and is empty when the array is null.
 */
using System;

namespace Zenlevel.HOG.Profile
{
	[Serializable]
	public class PlayerInventory
	{
		public PlayerProfileItem[] Items;

		public PlayerInventory()
		{
		}

		public override string ToString()
		{
			string text = string.Empty;
			if (Items != null)
			{
				for (int i = 0; i < Items.Length; i++)
				{
					if (Items[i] != null)
					{
						text = text + Items[i].ToString() + "\n";
					}
				}
			}
			return text;
		}
	}
}

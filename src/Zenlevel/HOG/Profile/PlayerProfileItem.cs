/*
 * Serializable pair of item id and quantity held in a profile inventory; its text form looks the
 * id up in the shared item database and otherwise reports it as not found.
 */
using System;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.Profile
{
	[Serializable]
	public class PlayerProfileItem
	{
		public int Id;

		public long Qtty;

		public PlayerProfileItem(int itemId, long quantity)
		{
			Id = itemId;
			Qtty = quantity;
		}

		public override string ToString()
		{
			if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Inventory.Items.Item>(Id, out Inventory.Items.Item item))
			{
				return $"{item.Type} | {item.Id} | {item.ItemName} = {Qtty} \n";
			}
			return $"Item Id {Id} not found on item database";
		}
	}
}

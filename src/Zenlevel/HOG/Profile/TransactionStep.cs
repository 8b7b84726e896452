/*
 * Serializable record of one inventory change, produced by PlayerProfile's item methods and given
 * an id when queued as pending; removal by id takes only steps whose Sent flag is set. Its text
 * form resolves the item through the shared item database.
 */
using System;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.Profile
{
	[Serializable]
	public class TransactionStep
	{
		public TransactionStepType Type;

		public long TransactionId;

		public bool Sent;

		public int ItemId;

		public long Quantity;

		public PlayerInventoryType Inventory;

		/// <summary>
		/// The defaults describe a no-op: type None, item id -1, quantity -1, main inventory.
		/// </summary>
		public TransactionStep(TransactionStepType type = TransactionStepType.None, int itemId = -1, long quantity = -1L, PlayerInventoryType inventory = PlayerInventoryType.Inventory)
		{
			Type = type;
			ItemId = itemId;
			Quantity = quantity;
			Inventory = inventory;
		}

		public override string ToString()
		{
			if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Item>(ItemId, out Item item))
			{
				return $"{Inventory} {item.Type} | {item.Id} | {item.ItemName} = {Quantity} \n";
			}
			return $"Item Id {ItemId} not found on item database";
		}
	}
}

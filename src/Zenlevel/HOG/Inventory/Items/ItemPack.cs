/*
 * Item that bundles a list of item and amount entries. GetTransaction credits each entry's amount
 * as listed. When the pack is consumable, the same transaction also debits one unit of the pack's
 * own Id, so the pack is spent as its contents are granted.
 */
using Zenlevel.Logging;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Shop;
using UnityEngine;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Ads;

namespace Zenlevel.HOG.Inventory.Items
{
	public class ItemPack : Item, ITransactionable
	{
		[SerializeField]
		protected bool consumable = false;

		[SerializeField]
		protected ReorderableListValue packageContents;

		public bool Consumable
		{
			get { return consumable; }
		}

		public ReorderableListValue PackageContents
		{
			get { return packageContents; }
		}

		public virtual Transaction GetTransaction(int multiplier = 1)
		{
			Transaction tx = new Transaction();

			for(int i = 0; i < packageContents.Count; i++)
			{
				tx.Credits.Add(new TransactionElement(packageContents[i].Item, packageContents[i].Value));
			}

			if(consumable)
			{
				tx.Debits.Add(new TransactionElement(Id, 1));
			}

			return tx;
		}
	}
}

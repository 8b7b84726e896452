/*
 * Item pack that also describes a timer: its duration, type, and push-notify and save-to-profile
 * flags. Its reward transaction scales each amount by the multiplier and trims it to an inventory
 * cap. Energy is capped by the energy manager's timer maximum, the ad manager's token item by its
 * token cap, and any item the database resolves as an AdToken by that token's own Cap. Entries
 * already at their cap are skipped, and a consumable pack also debits one of itself.
 */
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
	public class TimedItemPack : Item, ITimedItem, ITransactionable
	{
		[SerializeField]
		protected bool consumable = false;

		[SerializeField]
		protected ReorderableListValue packageContents;

		[Header("Timer")]
		[SerializeField]
		private int timerDurationInSec;

		[SerializeField]
		private TimerType timerType;

		[SerializeField]
		private bool timerPushNotify = false;

		[SerializeField]
		private bool timerSaveToProfile = true;

		public bool Consumable
		{
			get { return consumable; }
		}

		public ReorderableListValue PackageContents
		{
			get { return packageContents; }
		}

		public int TimerDurationInSec
		{
			get { return timerDurationInSec; }
		}

		public TimerType TimerType
		{
			get { return timerType; }
		}

		public bool TimerPushNotify
		{
			get { return timerPushNotify; }
		}

		public bool TimerSaveToProfile
		{
			get { return timerSaveToProfile; }
		}

		/// <summary>
		/// Timers of this pack are always flagged for automatic removal.
		/// </summary>
		public bool TimerAutoRemove
		{
			get { return true; }
		}

		public Transaction GetTransaction(int multiplier = 1)
		{
			Transaction tx = new Transaction();

			for(int i = 0; i < packageContents.Count; i++)
			{
				int itemId = packageContents[i].Item;
				// An entry of 5 with multiplier 3 yields 15 before any cap is applied.
				long value = packageContents[i].Value * multiplier;
				
				// check if we don't exceed item limits, then handle
				if (itemId == CurrencyTypeExtensions.GetItemId(CurrencyType.Energy))
				{
					int limit = EnergyManager.Instance.GetMaxEnergyForTimer();
					if (ModelManager.Instance.Player.HasAmount(itemId, limit, PlayerInventoryType.Inventory))
					{
						// cap is reached, don't grant reward
						continue;
					}

					// Credits only the remaining headroom: a limit of 10, a holding of 7 and a
					// scaled value of 15 credit 3.
					value = (long) Mathf.Min(value, limit - ModelManager.Instance.Player.GetItemValue(itemId, PlayerInventoryType.Inventory));
				}
				else if (itemId == AdManager.Instance.AdTokenItem)
				{
					int cap = AdManager.Instance.AdTokenCap;
					if (ModelManager.Instance.Player.HasAmount(itemId, cap, PlayerInventoryType.Inventory))
					{
						// cap is reached, don't grant reward
						continue;
					}

					value = (long) Mathf.Min(value, cap - ModelManager.Instance.Player.GetItemValue(itemId, PlayerInventoryType.Inventory));
				}
				else
				{
					AdToken adToken;
					if (ModelManager.Instance.ItemDatabase.TryGetItemById(itemId, out adToken))
					{
						long cap = (long) adToken.Cap;
						if (ModelManager.Instance.Player.HasAmount(itemId, cap, PlayerInventoryType.Inventory))
						{
							// cap is reached, don't grant reward
							continue;
						}

						value = (long) Mathf.Min(value, cap - ModelManager.Instance.Player.GetItemValue(itemId, PlayerInventoryType.Inventory));
					}
				}

				tx.Credits.Add(new TransactionElement(itemId, value));
			}

			if(consumable)
			{
				tx.Debits.Add(new TransactionElement(Id, 1));
			}

			return tx;
		}
	}
}

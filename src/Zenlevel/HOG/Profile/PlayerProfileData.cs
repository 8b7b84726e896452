/*
 * Serializable player state that PlayerProfile writes as JSON: counters, ids, sync settings,
 * pending transaction steps and one PlayerInventory per PlayerInventoryType. Inventories creates
 * an entry for every enum value when the list is null, and Items, Timers and Notifications are
 * shortcuts to indexes 0, 1 and 2. The copy constructor carries over only some fields and shares
 * the inventory and step objects.
 */
using Zenlevel.HOG.Network;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.Profile
{
	[Serializable]
	public class PlayerProfileData
	{
		public int V;

		public int Pid;

		public long Pts;

		/// <summary>
		/// Pending transaction steps; PlayerProfile appends steps here and trims them.
		/// </summary>
		public List<TransactionStep> PndTrns;

		/// <summary>
		/// Backing list that gets serialized, since JsonUtility writes public fields, not
		/// properties.
		/// </summary>
		public List<PlayerInventory> Invs;

		/// <summary>
		/// Counter behind the transaction ids that PlayerProfile stamps on steps.
		/// </summary>
		public long LastTransactionId;

		public long ServerTimestamp;

		public string GuestId;

		public string PlayerId;

		public string PreviousPlayerId;

		public long BatmanId;

		public AuthenticationProvider AuthenticationProvider = AuthenticationProvider.Unknown;

		public bool HasFBBind;

		public float SyncInterval = 0.1f;

		public int SyncBatchSize = 50;

		public List<PlayerInventory> Inventories
		{
			get
			{
				// Fills only when Invs is null; the constructors set an empty list, which stays
				// empty until PlayerProfile pads it.
				if (Invs == null)
				{
					Invs = new List<PlayerInventory>();
					for (int i = 0; i < Enum.GetNames(typeof(PlayerInventoryType)).Length; i++)
					{
						Invs.Add(new PlayerInventory());
					}
				}
				return Invs;
			}
			set
			{
				Invs = value;
			}
		}

		public PlayerProfileItem[] Items
		{
			get
			{
				return Inventories[0].Items;
			}
			set
			{
				Inventories[0].Items = value;
			}
		}

		public PlayerProfileItem[] Timers
		{
			get
			{
				return Inventories[1].Items;
			}
			set
			{
				Inventories[1].Items = value;
			}
		}

		public PlayerProfileItem[] Notifications
		{
			get
			{
				return Inventories[2].Items;
			}
			set
			{
				Inventories[2].Items = value;
			}
		}

		public PlayerProfileData()
		{
			PndTrns = new List<TransactionStep>();
			Invs = new List<PlayerInventory>();
		}

		/// <summary>
		/// The lists are new but hold the same PlayerInventory and TransactionStep objects as
		/// other; fields not assigned here keep their declared defaults.
		/// </summary>
		public PlayerProfileData(PlayerProfileData other)
		{
			V = other.V;
			Pid = other.Pid;
			Pts = other.Pts;
			PndTrns = other.PndTrns != null ? new List<TransactionStep>(other.PndTrns) : new List<TransactionStep>();
			Invs = new List<PlayerInventory>(other.Inventories);
			BatmanId = other.BatmanId;
		}

		/// <summary>
		/// Reads the array of the main inventory, so it needs entry 0 to exist and hold a non-null
		/// array.
		/// </summary>
		public bool HasItems()
		{
			return Items.Length > 0;
		}

		/// <summary>
		/// Builds a multi-line dump, labelling each non-null inventory with its enum name and
		/// listing each non-null pending step.
		/// </summary>
		public override string ToString()
		{
			string text = $"[PlayerProfileData, V: {PlayerId}]\n";
			text += $"Pid: {Pid}, Pts: {Pts}\nGuestId: {GuestId}\n, PlayerId: {PlayerId}\nLast Transaction Id: {LastTransactionId}\n";
			text += $"[Batman data]\nServerTimestamp: {ServerTimestamp}, AuthProvider: {AuthenticationProvider}, SyncInterval: {SyncInterval}, SyncBatchSize: {SyncBatchSize}";
			text += "[Inventories]\n";
			for (int i = 0; i < Invs.Count; i++)
			{
				if (Invs[i] != null)
				{
					text += $"[{(PlayerInventoryType)i}]\n{Invs[i].ToString()}\n";
				}
			}
			text += "[Pending Transactions]\n";
			for (int j = 0; j < PndTrns.Count; j++)
			{
				if (PndTrns[j] != null)
				{
					text = text + PndTrns[j].ToString() + "\n";
				}
			}
			return text;
		}
	}
}

/*
 * Keeps the player's profile and inventories and writes the whole profile as JSON under
 * Application.persistentDataPath after most changes. Each inventory lives in two forms: a
 * dictionary keyed by item id, used for reads and edits, and an array inside PlayerProfileData,
 * which is what gets serialized. Edits mark their inventory type dirty, and the arrays are rebuilt
 * from the dictionaries before each save or array read. Retrieve loads or creates a profile and
 * attaches the item database, which SetItemValue, RefillItem and TryGetItem use. Item methods
 * return transaction steps that can be queued as pending with increasing ids, and whole
 * inventories can be pushed to the network layer or replaced from a server response.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.Logging;
using net.zenlevel.batman.hog.com.module.inventory;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenlevel.HOG.Profile
{
	[Serializable]
	public class PlayerProfile : IDataModel
	{
		private const int PLAYER_PROFILE_VERSION = 0;

		/// <summary>
		/// Appended to Application.persistentDataPath, so it carries its own leading slash.
		/// </summary>
		private const string PLAYER_PROFILE_FILE_NAME = "/PlayerProfile.save";

		/// <summary>
		/// Set only by Retrieve; a profile built directly with a constructor has none.
		/// </summary>
		private ItemDatabase itemDB;

		/// <summary>
		/// The state that Save serializes; Override and Clear replace it as a whole.
		/// </summary>
		private PlayerProfileData data;

		/// <summary>
		/// One flag per PlayerInventoryType, indexed by the enum's int value; true means the
		/// dictionary changed since its array in data was last rebuilt.
		/// </summary>
		private List<bool> dirtyInventories;

		/// <summary>
		/// Working copy of each inventory, indexed by PlayerInventoryType value and keyed by item
		/// id; CacheInventoryIntoArray mirrors it into data's arrays.
		/// </summary>
		private List<Dictionary<int, PlayerProfileItem>> inventories;

		/// <summary>
		/// Kept only in memory: it is not part of data, so Save does not write it.
		/// </summary>
		public bool IsPayUser { get; set; }

		/// <summary>
		/// Returns the list held in data itself, so changes made through it are written on the next
		/// Save.
		/// </summary>
		public List<TransactionStep> PendingTransactions => data.PndTrns;

		/// <summary>
		/// Exposes the live dictionaries; edits made directly through them set no dirty flag, so
		/// Save does not rebuild the arrays for them.
		/// </summary>
		public List<Dictionary<int, PlayerProfileItem>> Inventories => inventories;

		public long Score
		{
			get
			{
				return data.Pts;
			}
			// Like the other setters here, it rewrites the save file only when the value actually
			// changes.
			set
			{
				if (data.Pts != value)
				{
					data.Pts = value;
					Save();
				}
			}
		}

		public AuthenticationProvider AuthenticationProvider
		{
			get
			{
				return data.AuthenticationProvider;
			}
			set
			{
				if (data.AuthenticationProvider != value)
				{
					data.AuthenticationProvider = value;
					Save();
				}
			}
		}

		public long BatmanId
		{
			get
			{
				return data.BatmanId;
			}
			set
			{
				if (data.BatmanId != value)
				{
					data.BatmanId = value;
					Save();
				}
			}
		}

		public string PlayerId
		{
			get
			{
				return data.PlayerId;
			}
			set
			{
				if (data.PlayerId != value)
				{
					// The old id is stored first, so PreviousPlayerId holds the value from just
					// before the latest change.
					data.PreviousPlayerId = data.PlayerId;
					data.PlayerId = value;
					// A null or empty id is logged as an error but is still stored and saved.
					if (string.IsNullOrEmpty(data.PlayerId))
					{
						HogLog.LogError("[PlayerID.Set] New player id value is null!");
					}
					Save();
				}
			}
		}

		public string PreviousPlayerId => data.PreviousPlayerId;

		private static string LocalProfilePath => Application.persistentDataPath + "/PlayerProfile.save";

		public long ServerTimestamp
		{
			get
			{
				return data.ServerTimestamp;
			}
			set
			{
				if (data.ServerTimestamp != value)
				{
					data.ServerTimestamp = value;
					Save();
				}
			}
		}

		public string GuestId
		{
			get
			{
				return data.GuestId;
			}
			set
			{
				if (data.GuestId != value)
				{
					data.GuestId = value;
					Save();
				}
			}
		}

		public bool HasBoundFacebook
		{
			get
			{
				return data.HasFBBind;
			}
			set
			{
				if (data.HasFBBind != value)
				{
					data.HasFBBind = value;
					Save();
				}
			}
		}

		public float SyncInterval
		{
			get
			{
				return data.SyncInterval;
			}
			set
			{
				// Compares with a 0.0001 tolerance: setting 0.10005 over 0.1 differs by 0.00005,
				// so nothing is stored or saved.
				if (!(Math.Abs(data.SyncInterval - value) < 0.0001f))
				{
					data.SyncInterval = value;
					Save();
				}
			}
		}

		public int SyncBatchSize
		{
			get
			{
				return data.SyncBatchSize;
			}
			set
			{
				if (data.SyncBatchSize != value)
				{
					data.SyncBatchSize = value;
					Save();
				}
			}
		}

		/// <summary>
		/// Subscribes to login success so the stored provider follows each successful login, then
		/// builds the dictionaries from data; nothing is saved here.
		/// </summary>
		public PlayerProfile(PlayerProfileData data)
		{
			this.data = data;
			Signals.Get<LoginSuccessfulSignal>().AddListener(OnLoginSuccessfull);
			BuildInventoryLookups();
		}

		public PlayerProfile()
			: this(new PlayerProfileData())
		{
		}

		/// <summary>
		/// Clear deletes the save file and resets the state first; the given data then replaces it,
		/// the lookups are rebuilt with any missing inventories padded, and the result is written
		/// to disk.
		/// </summary>
		public void Override(PlayerProfileData data)
		{
			Clear();
			this.data = data;
			BuildInventoryLookups();
			Save();
		}

		/// <summary>
		/// Returns false without saving when the counter is already zero; otherwise resets it,
		/// saves and returns true.
		/// </summary>
		public bool ResetTransactionId()
		{
			if (data.LastTransactionId == 0L)
			{
				return false;
			}
			data.LastTransactionId = 0L;
			Save();
			return true;
		}

		/// <summary>
		/// Pre-increments, so the first id after a reset is 1; the new counter is saved before it
		/// is returned.
		/// </summary>
		private long NextTransactionId()
		{
			data.LastTransactionId++;
			Save();
			return data.LastTransactionId;
		}

		private void OnLoginSuccessfull(AuthenticationProvider provider)
		{
			// Assigning through the property saves only when the provider differs.
			AuthenticationProvider = provider;
		}

		/// <summary>
		/// Makes sure data holds one PlayerInventory per enum value, appending empty ones when
		/// there are fewer (a save with 2 inventories and 3 enum values gets one added). It then
		/// builds one dictionary and one clean flag per type, in enum order.
		/// </summary>
		private void BuildInventoryLookups()
		{
			int inventoryTypeCount = Enum.GetValues(typeof(PlayerInventoryType)).Length;
			inventories = new List<Dictionary<int, PlayerProfileItem>>(inventoryTypeCount);
			dirtyInventories = new List<bool>(inventoryTypeCount);
			if (data.Inventories.Count < inventoryTypeCount)
			{
				for (int i = data.Inventories.Count; i < inventoryTypeCount; i++)
				{
					HogLog.LogRelease($"Player didn't have inventory for {(PlayerInventoryType)i}! Adding.", LogChannel.Profile);
					data.Inventories.Add(new PlayerInventory());
				}
			}
			for (int j = 0; j < inventoryTypeCount; j++)
			{
				inventories.Add(BuildItemLookup(data.Inventories[j].Items));
				dirtyInventories.Add(item: false);
			}
		}

		/// <summary>
		/// Builds an id-keyed map from a saved array, and a null array gives an empty map.
		/// Dictionary.Add throws on a repeated id, and a null entry throws when its Id is read.
		/// </summary>
		private Dictionary<int, PlayerProfileItem> BuildItemLookup(PlayerProfileItem[] items)
		{
			Dictionary<int, PlayerProfileItem> dictionary = new Dictionary<int, PlayerProfileItem>();
			if (items != null)
			{
				for (int i = 0; i < items.Length; i++)
				{
					dictionary.Add(items[i].Id, items[i]);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Currencies are ordinary items in the main inventory, looked up by the item id the
		/// currency type maps to.
		/// </summary>
		public long GetCurrency(CurrencyType currency)
		{
			return GetItemValue(currency.GetItemId(), PlayerInventoryType.Inventory);
		}

		/// <summary>
		/// An unknown id is logged but still written. An existing entry set to zero or below is
		/// removed by UpdateItem, while a new entry is added whatever its quantity. Returns an
		/// Overwrite step that the caller may queue with AddTransactionStep; this method only marks
		/// the inventory dirty and does not save.
		/// </summary>
		public TransactionStep SetItemValue(int itemId, long quantity, PlayerInventoryType inventory)
		{
			if (!itemDB.ItemExists(itemId))
			{
				HogLog.LogError("[PlayerInventory] ItemID is not registered in the ItemDB! Player might have invalid item!", LogChannel.Profile);
			}
			if (inventories[(int)inventory].TryGetValue(itemId, out PlayerProfileItem value))
			{
				value.Qtty = quantity;
				UpdateItem(value, inventory);
			}
			else
			{
				UpdateItem(new PlayerProfileItem(itemId, quantity), inventory);
			}
			return new TransactionStep(TransactionStepType.Overwrite, itemId, quantity, inventory);
		}

		/// <summary>
		/// Adds to the held quantity, or creates the entry with it: 5 held plus 3 gives 8. If a
		/// negative quantity takes an existing entry to zero or below, the entry is removed.
		/// Returns an Add step and does not save.
		/// </summary>
		public TransactionStep RefillItem(int itemId, long quantity, PlayerInventoryType inventory)
		{
			if (!itemDB.ItemExists(itemId))
			{
				HogLog.LogError("[PlayerInventory] ItemID is not registered in the ItemDB! Player might have invalid item!", LogChannel.Profile);
			}
			if (inventories[(int)inventory].TryGetValue(itemId, out PlayerProfileItem value))
			{
				value.Qtty += quantity;
				UpdateItem(value, inventory);
			}
			else
			{
				UpdateItem(new PlayerProfileItem(itemId, quantity), inventory);
			}
			return new TransactionStep(TransactionStepType.Add, itemId, quantity, inventory);
		}

		public TransactionStep ConsumeItem(int itemId, long quantity, PlayerInventoryType inventory)
		{
			// Subtracts only when HasAmount confirms at least that quantity is held. Consuming 3
			// of 5 leaves 2, while 5 of 5 reaches 0 and UpdateItem removes the entry.
			if (HasAmount(itemId, quantity, inventory) && inventories[(int)inventory].TryGetValue(itemId, out PlayerProfileItem value))
			{
				value.Qtty -= quantity;
				UpdateItem(value, inventory);
				return new TransactionStep(TransactionStepType.Remove, itemId, quantity, inventory);
			}
			HogLog.LogError($"[InventoryModel] Not enough quantity on item {itemId} to consume!", LogChannel.Profile);
			// A None step carries item id -1 and quantity -1, and the inventory is left untouched.
			return new TransactionStep(TransactionStepType.None);
		}

		/// <summary>
		/// Returns the live dictionary, not a copy; edits made through it set no dirty flag.
		/// </summary>
		public Dictionary<int, PlayerProfileItem> GetAllInventoryItemsById(PlayerInventoryType inventoryType)
		{
			return inventories[(int)inventoryType];
		}

		public PlayerProfileItem[] GetCurrentInventoryItems(PlayerInventoryType inventoryType)
		{
			// Rebuilding the dirty arrays first makes the returned array, which is the one stored
			// in data, match the dictionaries.
			CacheAllDirtyItemsIntoArrays();
			return data.Inventories[(int)inventoryType].Items;
		}

		public bool HasItem(int id, PlayerInventoryType inventoryType = PlayerInventoryType.Inventory)
		{
			return inventories[(int)inventoryType].ContainsKey(id);
		}

		/// <summary>
		/// An item that is not held gives false for any quantity, including 0.
		/// </summary>
		public bool HasAmount(int itemId, long quantity, PlayerInventoryType inventoryType = PlayerInventoryType.Inventory)
		{
			if (inventories[(int)inventoryType].TryGetValue(itemId, out PlayerProfileItem value))
			{
				return quantity <= value.Qtty;
			}
			return false;
		}

		/// <summary>
		/// Takes the item definition from the database and fills in its Quantity from this profile,
		/// which is 0 when the item is not held; when the database has no such item, item is set to
		/// null.
		/// </summary>
		public bool TryGetItem<T>(int id, out T item, PlayerInventoryType inventory = PlayerInventoryType.Inventory) where T : Item
		{
			if (itemDB.TryGetItemById<T>(id, out item))
			{
				item.Quantity = GetItemValue(id, inventory);
				return true;
			}
			item = null;
			return false;
		}

		public long GetItemValue(int id, PlayerInventoryType inventoryType = PlayerInventoryType.Inventory)
		{
			Dictionary<int, PlayerProfileItem> dictionary = inventories[(int)inventoryType];
			if (dictionary.ContainsKey(id))
			{
				return dictionary[id].Qtty;
			}
			return 0L;
		}

		/// <summary>
		/// Applies a step's Add, Remove or Overwrite to an existing entry, and adds an unheld id
		/// with the step's quantity. Marks the type dirty but does not save.
		/// </summary>
		public void UpdateItem(TransactionStep step)
		{
			Dictionary<int, PlayerProfileItem> dictionary = inventories[(int)step.Inventory];
			if (dictionary.ContainsKey(step.ItemId))
			{
				switch (step.Type)
				{
				case TransactionStepType.Add:
					dictionary[step.ItemId].Qtty += step.Quantity;
					break;
				case TransactionStepType.Remove:
					dictionary[step.ItemId].Qtty -= step.Quantity;
					break;
				case TransactionStepType.Overwrite:
					dictionary[step.ItemId].Qtty = step.Quantity;
					break;
				}
				// Only an exact zero removes the entry here, and a negative result is kept; the
				// private overload removes at zero or below.
				if (dictionary[step.ItemId].Qtty == 0L)
				{
					dictionary.Remove(step.ItemId);
				}
			}
			else
			{
				dictionary.Add(step.ItemId, new PlayerProfileItem(step.ItemId, step.Quantity));
			}
			SetInventoryDirty(step.Inventory, isDirty: true);
		}

		/// <summary>
		/// For an id already held, the entry is removed at zero or below, and otherwise its
		/// quantity is copied in; a new id is stored as the given object. Saving is left to the
		/// callers.
		/// </summary>
		private void UpdateItem(PlayerProfileItem item, PlayerInventoryType inventory)
		{
			Dictionary<int, PlayerProfileItem> dictionary = inventories[(int)inventory];
			if (dictionary.ContainsKey(item.Id))
			{
				if (item.Qtty <= 0L)
				{
					dictionary.Remove(item.Id);
				}
				else
				{
					dictionary[item.Id].Qtty = item.Qtty;
				}
			}
			else
			{
				dictionary.Add(item.Id, item);
			}
			SetInventoryDirty(inventory);
		}

		/// <summary>
		/// Stamps the step with the next id, which saves the counter, then appends it to the
		/// pending list and saves again.
		/// </summary>
		public void AddTransactionStep(TransactionStep step)
		{
			if (data.PndTrns == null)
			{
				data.PndTrns = new List<TransactionStep>();
			}
			step.TransactionId = NextTransactionId();
			data.PndTrns.Add(step);
			Save();
		}

		public void RemoveTransactionStep(TransactionStep step)
		{
			// Contains and Remove use reference equality, since TransactionStep does not override
			// Equals; a step that is not found is only logged, and nothing is saved.
			if (data.PndTrns != null && data.PndTrns.Contains(step))
			{
				data.PndTrns.Remove(step);
			}
			else
			{
				HogLog.LogError("[PlayerModel] Transaction to be removed does not exist in Pending Transactions list!", LogChannel.Profile);
			}
		}

		public void RemoveTransactionStep(long trasactionId)
		{
			// Drops each pending step whose id is at or below the given one and that is marked
			// Sent. With steps 1 to 4 all sent and id 3, steps 1 to 3 go and 4 stays; unsent steps
			// stay whatever their id.
			data.PndTrns.RemoveAll((TransactionStep e) => e.TransactionId <= trasactionId && e.Sent);
			Save();
		}

		/// <summary>
		/// Rebuilds the saved array of every dirty type and clears its flag; returns whether any
		/// array was rebuilt.
		/// </summary>
		private bool CacheAllDirtyItemsIntoArrays()
		{
			bool result = false;
			for (int i = 0; i < dirtyInventories.Count; i++)
			{
				if (dirtyInventories[i])
				{
					CacheInventoryIntoArray((PlayerInventoryType)i, ref data.Inventories[i].Items);
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Empties the pending list in place and resets the id counter, which saves only if the
		/// counter was non-zero.
		/// </summary>
		private void ResetPending()
		{
			PendingTransactions.Clear();
			ResetTransactionId();
		}

		/// <summary>
		/// Sends the client's inventories to the server as an override. Pending steps are dropped,
		/// and each entry goes into the module list chosen by inventory index: 0 to items, 1 to
		/// timers, 2 to notifications, and any other index is not sent. The module is written to
		/// the socket before the profile is saved.
		/// </summary>
		public void ResetPlayerInventoryFromClientData()
		{
			ResetPending();
			HogOverrideInventoryModule hogOverrideInventoryModule = new HogOverrideInventoryModule();
			for (int i = 0; i < inventories.Count; i++)
			{
				foreach (KeyValuePair<int, PlayerProfileItem> item in inventories[i])
				{
					InventoryItem inventoryItem = new InventoryItem(item.Value.Id, item.Value.Qtty);
					switch (i)
					{
					case 0:
						hogOverrideInventoryModule.items.Add(inventoryItem);
						break;
					case 1:
						hogOverrideInventoryModule.timers.Add(inventoryItem);
						break;
					case 2:
						hogOverrideInventoryModule.notifications.Add(inventoryItem);
						break;
					}
				}
			}
			ASingleton<NetworkLayerManager>.Instance.SocketWrite(hogOverrideInventoryModule);
			Save();
		}

		/// <summary>
		/// Fills index 0 from items, 1 from timers and 2 from notifications, marking each dirty. A
		/// repeated item id within one list makes Dictionary.Add throw.
		/// </summary>
		public void ResetPlayerInventoryFromServerData(HogInventoryModuleResponse module)
		{
			// Only the inventories and the pending steps are replaced; the ids and the provider stay.
			ResetPending();
			// Clears every type, including any beyond the three that are filled below.
			inventories.ForEach(inventory => inventory.Clear());
			for (int i = 0; i < module.items.Count; i++)
			{
				inventories[0].Add(module.items[i].itemId, new PlayerProfileItem(module.items[i].itemId, module.items[i].value));
			}
			SetInventoryDirty(PlayerInventoryType.Inventory);
			for (int j = 0; j < module.notifications.Count; j++)
			{
				inventories[2].Add(module.notifications[j].itemId, new PlayerProfileItem(module.notifications[j].itemId, module.notifications[j].value));
			}
			SetInventoryDirty(PlayerInventoryType.Notifications);
			for (int k = 0; k < module.timers.Count; k++)
			{
				inventories[1].Add(module.timers[k].itemId, new PlayerProfileItem(module.timers[k].itemId, module.timers[k].value));
			}
			SetInventoryDirty(PlayerInventoryType.Timers);
			// Assigned to data directly, so only the single Save below writes the file.
			data.ServerTimestamp = module.timestamp;
			Save();
			// Dispatched after saving, so listeners see the restored state both in memory and on
			// disk.
			Signals.Get<RestorePlayerProfileSignal>().Dispatch();
		}

		private void SetInventoryDirty(PlayerInventoryType type, bool isDirty = true)
		{
			dirtyInventories[(int)type] = isDirty;
		}

		/// <summary>
		/// Puts a fresh array into data, sized to the dictionary and filled in its enumeration
		/// order, then clears the dirty flag.
		/// </summary>
		private void CacheInventoryIntoArray(PlayerInventoryType inventoryType, ref PlayerProfileItem[] itemArray)
		{
			Dictionary<int, PlayerProfileItem> dictionary = inventories[(int)inventoryType];
			itemArray = new PlayerProfileItem[dictionary.Count];
			int index = 0;
			foreach (KeyValuePair<int, PlayerProfileItem> item in dictionary)
			{
				itemArray[index] = item.Value;
				index++;
			}
			dirtyInventories[(int)inventoryType] = false;
		}

		public void Save()
		{
			// JsonUtility serializes only data, not the dictionaries, so dirty arrays must be
			// rebuilt first; the whole profile is rewritten on every call.
			CacheAllDirtyItemsIntoArrays();
			File.WriteAllText(LocalProfilePath, JsonUtility.ToJson(data));
		}

		public static PlayerProfile Retrieve(ItemDatabase itemDatabase)
		{
			// Loads the saved JSON when the file exists and otherwise starts from empty data; in
			// both cases the constructor pads the inventories, and nothing is written until the
			// next Save.
			PlayerProfile result = (!File.Exists(LocalProfilePath)) ? new PlayerProfile() : new PlayerProfile(JsonUtility.FromJson<PlayerProfileData>(File.ReadAllText(Application.persistentDataPath + "/PlayerProfile.save")));
			result.itemDB = itemDatabase;
			return result;
		}

		/// <summary>
		/// Deletes the save file and resets to fresh data with padded empty inventories. Does not
		/// save, so the file stays absent until the next Save; the login listener and the item
		/// database are kept.
		/// </summary>
		public void Clear()
		{
			if (File.Exists(LocalProfilePath))
			{
				File.Delete(LocalProfilePath);
			}
			inventories.Clear();
			dirtyInventories.Clear();
			data = new PlayerProfileData();
			BuildInventoryLookups();
		}

		/// <summary>
		/// Rebuilds dirty arrays, then copies through the PlayerProfileData copy constructor, so
		/// the copy shares PlayerInventory and step objects with this profile. Clearing the copy's
		/// pending list leaves this profile's list intact.
		/// </summary>
		public PlayerProfileData GetPlayerProfileDataCopy(bool withPendingTransactions = false)
		{
			CacheAllDirtyItemsIntoArrays();
			PlayerProfileData playerProfileData = new PlayerProfileData(data);
			if (!withPendingTransactions)
			{
				playerProfileData.PndTrns.Clear();
			}
			return playerProfileData;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Reflection;
using Zenlevel.HOG.Transactions;
using UnityEngine;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG.Inventory.Items
{
    /// <summary> Serializable dictionary entry </summary>
    [Serializable]
    public class ItemsByTypeEntry
    {
        /// <summary> The items of this entry </summary>
        public List<Item> AllItems;
        /// <summary>
        /// Starts empty so Add and Count work on a fresh entry.
        /// </summary>
        public ItemsByTypeEntry() { AllItems = new List<Item>(); }

        /// <summary> Item count in dictionary. </summary>
        public int Count { get { return AllItems.Count; } }

        /// <summary> Returns the reference to an item of a certain index in the dictionary. </summary>
        /// <param name="i">  The index of the Item </param>
        public Item this[int i]
        {
            get
            {
                return AllItems[i];
            }
            set
            {
                AllItems[i] = value;
            }
        }

        /// <summary> Adds the given item to the dictionary. </summary>
        public void Add(Item item)
        {
            AllItems.Add(item);
        }
    }

    /// <summary>
    ///   Collection of all Items. Specifies all Item types and IDs. 
    /// </summary>
    public class ItemDatabase : ScriptableObject
    {
        /// <value> Value: <c>ItemDatabase</c> </value>
        public const string ASSET_NAME = "ItemDatabase";

        /// <value> Value: <c>builtin_itemdb</c> </value>
        public const string BUNDLE_NAME = "builtin_itemdb";

        /// <value> Value: <c>7</c> </value>
        public const int NODES_COUNT = 7;

        [HideInInspector] [SerializeField] private List<ScriptableObject> inventoryNodes = new List<ScriptableObject>();

        [HideInInspector] [SerializeField] private List<Zenlevel.HOG.Transactions.TransactionConfiguration> transactions = new List<Zenlevel.HOG.Transactions.TransactionConfiguration>();
        /// <summary>
        /// Indexed by the ItemType value; CacheItemByType rebuilds it to hold one entry per enum
        /// value.
        /// </summary>
        [SerializeField] private List<ItemsByTypeEntry> itemsByType = new List<ItemsByTypeEntry>(); // Dictionary is not serializable

        [SerializeField] private List<Item> unavailableItems = new List<Item>();

        public List<ScriptableObject> InventoryNodes { get { return inventoryNodes; } }

        /// <summary>
        /// Items are spread across nodes by id modulo 7; for example id 23 lands in node 2.
        /// Negative ids give a negative index.
        /// </summary>
        public static int GetNodeIndex(int itemId)
        {
            return itemId % NODES_COUNT;
        }

        /// <summary> Returns all Item type ids. </summary>
        public int[] GetItemIds()
        {
            // Always returns an empty array; no ids are gathered.
            List<int> ids = new List<int>();
            return ids.ToArray();
        }

        public List<Item> UnavailableItems { get { return unavailableItems; } }

        // Get stuff from database
        /// <summary> Sorts (or not) all items in all nodes by <paramref name="sortBy"/>, optionally filtering for one Item <paramref name="filter"/>. </summary>
        /// <param name="filter">  Describes the item type to filter for </param>
        /// <param name="sortBy">  Specifies a field to sort the items by </param>
        public Item[] AllItems(ItemType filter = ItemType.None, FieldInfo sortBy = null)
        {
            List<Item> allItems = new List<Item>();
            for (int i = 0; i < inventoryNodes.Count; ++i)
            {
                allItems.AddRange(((ItemDatabaseNode)inventoryNodes[i]).AllItems(filter));
            }

            // Items are sorted by the field's value through reflection; equal values compare as 0,
            // and types without a branch fall back to string order, a null value as an empty string.
            if (sortBy != null)
            {
                allItems.Sort(delegate(Item p1, Item p2)
                {
                    object f1 = sortBy.GetValue(p1);
                    object f2 = sortBy.GetValue(p2);
                    if (Equals(f1, f2))
                    {
                        return 0;
                    }
                    else if (sortBy.FieldType == typeof(int))
                    {
                        return ((int)f1).CompareTo(((int)f2));
                    }
                    else if (sortBy.FieldType == typeof(long))
                    {
                        return ((long)f1).CompareTo(((long)f2));
                    }
                    else if (sortBy.FieldType == typeof(float))
                    {
                        return ((float)f1).CompareTo(((float)f2));
                    }
                    else if (sortBy.FieldType == typeof(float))
                    {
                        return ((bool)f1).CompareTo(((bool)f2));
                    }
                    else
                    {
                        return Convert.ToString(f1).CompareTo(Convert.ToString(f2));
                    }
                });
            }

            return allItems.ToArray();
        }

        /// <summary> Initializes the database with pre-created InventoryNodeDatabases. </summary>
        public void AddDatabaseNode(ItemDatabaseNode itemDatabaseNode)
        {
            // Nodes must be added in index order so that GetNodeIndex finds the node that holds
            // each id.
            inventoryNodes.Add(itemDatabaseNode);
        }

        /// <summary> Categorizes items that don't have type info or are unavailable. </summary>
        public void AddItem(Item item)
        {
            // Only available items go into nodes and the type cache; unavailable ones are held
            // apart and cannot be looked up by id.
            if (!item.Unavailable)
            {
                ((ItemDatabaseNode)inventoryNodes[GetNodeIndex(item.Id)]).AddItem(item);

                CacheItemByType(item);
            }
            else
            {
                CacheUnavailable(item);
            }
        }

        private void CacheUnavailable(Item item)
        {
            unavailableItems.Add(item);
        }

        public bool TryGetTransactionById(int id, out Transaction transaction)
        {
            // The list is scanned from both ends at once, so a match near either end is found
            // early. With duplicate ids, the one found first wins, from whichever end.
            int endIdx = transactions.Count - 1;
            for (int i = 0; i < transactions.Count; ++i)
            {
                if (transactions[i].Id == id)
                {
                    transaction = transactions[i].TransactionSetup;
                    return true;
                }
                else if (transactions[endIdx].Id == id)
                {
                    transaction = transactions[endIdx].TransactionSetup;
                    return true;
                }
                endIdx--;
            }

            transaction = null;
            return false;
        }

        public bool ItemExists(int id)
        {
            int inventoryNodeIdx = GetNodeIndex(id);
            // Checked before indexing, so a missing node is logged rather than thrown.
            if (inventoryNodeIdx >= inventoryNodes.Count)
            {
                HogLog.LogError("The index for the inventory node where this item would reside is bigger than the count of inventory nodes!", LogChannel.ItemDatabase);
                return false;
            }
            // -1 is the "no item" id used by foreign key fields.
            if (id == -1)
            {
                return false;
            }
            Item result;
            return ((ItemDatabaseNode)inventoryNodes[GetNodeIndex(id)]).TryGetItemById(id, out result);
        }

        public bool TryGetItemById<T>(int id, out T item)
            where T : Item
        {
            if (id == -1)
            {
                item = null;
                return false;
            }
            // This performs no node bounds check, unlike ItemExists; an item that is not a T is not
            // found.
            return ((ItemDatabaseNode)inventoryNodes[GetNodeIndex(id)]).TryGetItemById(id, out item);
        }

        /// <summary> Returns all items of a certain type (game design) </summary>
        public List<T> GetAllItemsOfType<T>(ItemType type)
            where T : Item
        {
            List<T> list = new List<T>();
            int idx = (int)type;
            // A type beyond the cache gives an empty list, not an exception.
            if (idx > itemsByType.Count - 1)
            {
                HogLog.LogError(string.Format("Couldn't find cache for item type {0}!", type), LogChannel.ItemDatabase);
                return list;
            }
            for (int i = 0; i < itemsByType[idx].Count; ++i)
            {
                // Items that are not a T are logged and skipped instead of ending the lookup.
                T item = itemsByType[idx][i] as T;
                if (item != null)
                {
                    list.Add(item);
                }
                else
                {
                    HogLog.LogError(string.Format("Item id {0} ({1}) is not convertible to type {2}!", itemsByType[idx][i].Id, itemsByType[idx][i].name, type), LogChannel.ItemDatabase);
                }
            }

            return list;
        }

        public IItem GetNewItem(int itemId, int quantity)
        {
            Item templateItem;
            if (TryGetItemById(itemId, out templateItem))
            {
                // The quantity is set on a copy, so the stored database item keeps its own.
                templateItem = UnityEngine.Object.Instantiate(templateItem);
                templateItem.Quantity = quantity;
            }
            else
            {
                Debug.LogError(string.Format("[TransactionManager] Could not find item id {0} in ItemDB! User might have an invalid item in inventory!", itemId));
                // An unknown id still yields an item that keeps the id and quantity, so the caller
                // never gets null.
                templateItem = new Item();
                templateItem.Id = itemId;
                templateItem.Quantity = quantity;
            }
            return templateItem;        
        }

        #region Private Methods

        private void CacheItemByType(Item item)
        {
            // Whenever the cache length differs from the number of ItemType values, it is cleared
            // and rebuilt, and any cached items are dropped with it.
            if (itemsByType.Count != Enum.GetValues(typeof(ItemType)).Length)
            {
                itemsByType.Clear();
                for (int i = 0; i < Enum.GetValues(typeof(ItemType)).Length; i++)
                {
                    itemsByType.Add(new ItemsByTypeEntry());
                }
            }
            if ((int)item.Type < itemsByType.Count)
            {
                itemsByType[(int)item.Type].Add(item);
            }
            else
            {
                HogLog.LogWarning(string.Format("There' a class with Item type {0} but no class. Did someone create this in another branch?", item.Type), LogChannel.ItemDatabase);
            }
        }

        #endregion
    }

    public class ItemDatabaseNode : ScriptableObject, IItemContainer
    {

        #region IItemContainer Implementation
        public void AddItem(Item item)
        {
            items.Add(item);
        }

        public bool TryGetItemById<T>(int id, out T item)
            where T : Item
        {
            // Searches from both ends at once, as in TryGetTransactionById.
            int endIdx = items.Count - 1;
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].Id == id)
                {
                    item = items[i] as T;
                    return item != null;
                }
                else if (items[endIdx].Id == id)
                {
                    item = items[endIdx] as T;
                    return item != null;
                }
                endIdx--;
            }
            item = null;
            return false;
        }

        /// <summary> For this database node, return all items of the given or all types if filter = none.</summary>
        public Item[] AllItems(ItemType filter = ItemType.None)
        {
            List<Item> filteredList = new List<Item>();
            foreach (Item i in items)
            {
                // ItemType.None acts as a wildcard and matches every item.
                if (i.Type == filter || filter == ItemType.None)
                {
                    filteredList.Add(i);
                }
            }

            return filteredList.ToArray();
        }

        #endregion //IItemContainer Implementation

        #region Private members

        /// <summary> The list of all Items </summary>
        [HideInInspector] [SerializeField] private List<Item> items = new List<Item>();

        #endregion //Private members
    };
}

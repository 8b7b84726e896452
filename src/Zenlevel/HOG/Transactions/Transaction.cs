using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;

namespace Zenlevel.HOG.Transactions
{
    /// <summary>
    /// A struct  for holding a Transaction element's data.
    /// </summary>
    [Serializable]
    public struct TransactionElement
    {
        /// <summary>
        /// Quantity of the item that is part of the transaction.
        /// </summary>
        public long Quantity;

        /// <summary>
        /// ID of the item.
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Initializes a new instance of <see cref="TransactionElement"/>
        /// </summary>
        /// <param name="itemId">The ID of the item.</param>
        /// <param name="quantity">The quantity of the item that is part of the transaction.</param>
        public TransactionElement(int itemId, long quantity)
        {
            // A quantity is a count for credits and debits but an absolute value for overwrites,
            // such as a timer's start time in ms.
            this.Quantity = quantity;
            this.ItemId = itemId;
        }

    }

    /// <summary>
    /// A class representing a transaction.
    /// </summary>
    [Serializable]
    public class Transaction
    {
        /// <summary>
        /// The target inventory of the transaction.
        /// </summary>
        public PlayerInventoryType Inventory;

        /// <summary>
        /// The items that are consumed by the transaction. 
        /// </summary>
        public readonly List<TransactionElement> Debits = new List<TransactionElement>();

        /// <summary>
        /// The items that are gained by the transaction. 
        /// </summary>
        public readonly List<TransactionElement> Credits = new List<TransactionElement>();

        /// <summary>
        /// The items that are overriden by the transaction. 
        /// </summary>
        public readonly List<TransactionElement> Overwrites = new List<TransactionElement>();

        /// <summary>
        /// String that represents the transaction.
        /// </summary>
        /// <returns>The string representing the transaction with detailed log.</returns>
        public override string ToString()
        {
            // Set outside the loops, so an id missing from the database shows the name of the item
            // logged before it, or empty if none.
            string itemName=string.Empty;
            StringBuilder sb = new StringBuilder();
            // Log text only; it looks up every item id in the database, so avoid it on hot paths.
            sb.Append(string.Format("[TRANSACTION] In {0}", Inventory));
            sb.Append("\n-----------------------------");

            // Sections are written in the order credits, debits, overwrites; empty sections are
            // left out.
            if (Credits.Count != 0)
            {
                sb.Append("\nCredits:");
                for (int i = 0; i < Credits.Count; i++)
                {
                    Item item;
                    // Each line takes the item's name when found.
                    if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(Credits[i].ItemId, out item))
                    {
                        itemName = item.name;
                    }
                    sb.Append(string.Format("\n -{0} : Added {1}", itemName, Credits[i].Quantity));
                }
            }

            if (Debits.Count != 0)
            {
                sb.Append("\nDebits:");
                for (int i = 0; i < Debits.Count; i++)
                {
                    Item item;
                    if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(Debits[i].ItemId, out item))
                    {
                        itemName = item.name;
                    }
                    sb.Append(string.Format("\n -{0} : Removed {1}", itemName, Debits[i].Quantity));
                }
            }

            if (Overwrites.Count != 0)
            {
                sb.Append("\nOverwrites:");
                for (int i = 0; i < Overwrites.Count; i++)
                {
                    Item item;
                    // For overwrites the number is the new value, not a change.
                    if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(Overwrites[i].ItemId, out item))
                    {
                        itemName = item.name;
                    }
                    sb.Append(string.Format("\n -{0} : Set to {1}", itemName , Overwrites[i].Quantity));
                }
            }

            sb.Append("\n-----------------------------");
            return sb.ToString();
        }
    }
}

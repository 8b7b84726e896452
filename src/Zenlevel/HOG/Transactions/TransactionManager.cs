using System;
using System.Collections.Generic;
using System.Linq;
using Zenlevel.Logging;
using Zenlevel.HOG;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using net.zenlevel.batman.hog.com.module.inventory;
using Zenlevel.HOG.Network;
using UnityEngine;

namespace Zenlevel.HOG.Transactions
{
    /// <summary>
    /// Applies item transactions to the player profile, tells per-item listeners about each
    /// resulting step and uploads queued steps to the server in batches. Update does nothing until
    /// Initialize has run.
    /// </summary>
    public class TransactionManager : ASingleton<TransactionManager>, IHOGInitializable
    {
        private float serverSyncInterval;
        private int maxTransactionsUploadPerFrame;
        private readonly Dictionary<string, List<ItemTransactionSuccessCallback>> listeners = new Dictionary<string, List<ItemTransactionSuccessCallback>>();

        // timer to delay new sync request to server
        private float timer = 10.0f;

        private PlayerProfile inventory => ModelManager.Instance.Player;
        private ItemDatabase itemDatabase => ModelManager.Instance.ItemDatabase;

        bool initialized = false;
        public void Initialize()
        {
            serverSyncInterval = ModelManager.Instance.Player.SyncInterval;
            maxTransactionsUploadPerFrame = ModelManager.Instance.Player.SyncBatchSize;
            initialized = true;
        }

        void Update ()
        {
            if (!initialized)
            {
                return;
            }
            // The timer is reset before processing, so a failed or skipped upload just waits for
            // the next interval.
            if(timer < 0)
            {
                timer = serverSyncInterval;
                ProcessAllPendingTransactions ();
            }
            // Unscaled time keeps syncing going while the game's time scale is paused or changed.
            timer -= Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Key combines inventory type and item id, e.g. type 1 and item 7 give "1_7". The same
        /// item id in different inventories gets separate listeners.
        /// </summary>
        private string CreateListenerKey(int id, PlayerInventoryType type)
        {
            return string.Format("{0}_{1}", (int)type, id);
        }

        /// <summary>
        /// Registering the same callback twice for a key has no effect.
        /// </summary>
        public void AddListener(int itemId, ItemTransactionSuccessCallback callback, PlayerInventoryType inventoryType = PlayerInventoryType.Inventory)
        {
            var key = CreateListenerKey(itemId, inventoryType);
            if (!listeners.ContainsKey(key))
            {
                listeners[key] = new List<ItemTransactionSuccessCallback>();
            }
            if (!listeners[key].Contains(callback))
            {
                listeners[key].Add(callback);
            }
        }
        /// <summary>
        /// Drops the key once its last callback is gone, so Persist finds no entry for that item.
        /// </summary>
        public void RemoveListener(int itemId, ItemTransactionSuccessCallback callback, PlayerInventoryType inventoryType = PlayerInventoryType.Inventory)   
        {
            var key = CreateListenerKey(itemId, inventoryType);
            if(!listeners.ContainsKey(key))
            {
                return;
            }
            if(listeners[key].Contains(callback))
            {
                listeners[key].Remove(callback);
            }
            if(listeners[key].Count == 0)
            {
                listeners.Remove(key);
            }
        }
        /// <summary>
        /// Only debits are checked; credits and overwrites are assumed always possible. Duplicate
        /// debits of one item are each checked against the full balance, not the sum.
        /// </summary>
        public bool IsTransactionPossible(Transaction transaction)
        {
            for (var index = 0; index < transaction.Debits.Count; index++)
            {
                if (!inventory.HasAmount(transaction.Debits[index].ItemId, transaction.Debits[index].Quantity, transaction.Inventory))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Failure dispatches TransactionFailedSignal and leaves the inventory untouched. Success
        /// applies all steps, notifies listeners, saves, then dispatches
        /// TransactionSuccesfulSignal.
        /// </summary>
        public bool AttemptTransaction(Transaction transaction)
        {
            if (!IsTransactionPossible(transaction))
            {
                Signals.Get<TransactionFailedSignal>().Dispatch(transaction);
                return false;
            }

            Persist(ExecuteTransaction(transaction));
            Signals.Get<TransactionSuccesfulSignal>().Dispatch(transaction);
            return true;
        }

        /// <summary>
        /// Order is fixed: debits, then credits, then overwrites. An overwrite therefore wins over
        /// a credit to the same item in one transaction.
        /// </summary>
        List<TransactionStep> ExecuteTransaction(Transaction trans)
        {
            List<TransactionStep> result = new List<TransactionStep>();
            for(var i = 0; i < trans.Debits.Count; i++)
            {
                result.Add(inventory.ConsumeItem(trans.Debits[i].ItemId, trans.Debits[i].Quantity, trans.Inventory));
            }
            for(var i = 0; i < trans.Credits.Count; i++)
            {
                result.Add(inventory.RefillItem(trans.Credits[i].ItemId,trans.Credits[i].Quantity,trans.Inventory));
            }
            for (var i = 0; i < trans.Overwrites.Count; i++)
            {
                result.Add(inventory.SetItemValue(trans.Overwrites[i].ItemId, trans.Overwrites[i].Quantity, trans.Inventory));
            }
            return result;
        }

        /// <summary>
        /// Listeners run per step before that step is queued, and the profile is saved once after
        /// all steps. A listener that starts a nested transaction saves and queues its own steps
        /// first.
        /// </summary>
        void Persist(List<TransactionStep> steps)
        {
            for (var i = 0; i < steps.Count; i++)
            {
                var c = steps[i];
                List<ItemTransactionSuccessCallback> tmpListeners;
                string key = CreateListenerKey(c.ItemId, c.Inventory);

                if(listeners.TryGetValue(key, out tmpListeners))
                {
                    // create a temp list of the listeners in case the one of the Manager forces a change to the collection, e.g. registers a new listener in their code
                    var tmp = new List<ItemTransactionSuccessCallback>(tmpListeners);
                    for(var t = 0; t < tmp.Count; t++)
                    {
                        tmp[t].Invoke(c.ItemId, c.Quantity, c.Type);
                    }
                }

                ModelManager.Instance.Player.AddTransactionStep(c);
            }

            ModelManager.Instance.Player.Save();
        }

            //Sends all pending transaction to the inventory server
        public void ProcessAllPendingTransactions()
        {
            if (!NetworkLayerManager.Instance.CanSendPendingInventoryTransactions)
            {
                return;
            }

            // Sent steps stay in this list; they are skipped here, not removed.
            var pendingTransactions = ModelManager.Instance.Player.PendingTransactions;

            int transactionCount = 0;
            for (var index = 0; index < pendingTransactions.Count; index++)
            {
                //Only send transaction we havent send yet
                if (pendingTransactions[index].Sent)
                {
                    continue;
                }

                //test if amount of transactions per frame reached max
                if (transactionCount >= maxTransactionsUploadPerFrame)
                {
                    break;
                }

                var trans = new HogInventoryTransactionModule();
                trans.inventoryType = (int)pendingTransactions[index].Inventory;
                trans.transactionType = (int)pendingTransactions[index].Type;
                trans.itemId = pendingTransactions[index].ItemId;
                trans.value = pendingTransactions[index].Quantity;
                trans.transactionId = pendingTransactions[index].TransactionId;

                HogLog.Log($"Sending pending transaction with id {trans.transactionId} to Batman\n Contents:\n{pendingTransactions[index].ToString()}", (int)LogChannel.Network);

                // By checking if writing was successful, we ensure that we will not lose any transaction step if client disconnects just before sending pending transactions.
                if (NetworkLayerManager.Instance.SocketWrite(trans))
                {
                    pendingTransactions[index].Sent = true;
                }
                else
                {
                    // Stops at the first failed write so later steps are not sent ahead of an
                    // unsent earlier one.
                    break;
                }

                transactionCount++;
            }

            // Saves only when at least one step was marked sent.
            if (transactionCount > 0)
            {
                ModelManager.Instance.Player.Save();
            }
        }

        /// <summary>
        /// value is the step's Quantity, and type tells listeners whether it was a consume, refill
        /// or overwrite.
        /// </summary>
        public delegate void ItemTransactionSuccessCallback(int itemId, long value, TransactionStepType type);
    }
}

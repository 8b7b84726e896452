/*
 * Adds purchase helpers to IPurchasable. CanPurchase checks the player's inventory against every
 * cost, and GetTransaction turns those costs into debits plus one credit for the bought item.
 */
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Inventory.Items
{
    public static class IPurchasableExtensions
    {
        public static bool CanPurchase(this IPurchasable purchasable)
        {
            // A null or empty cost list means the item is free, so the purchase is allowed even
            // before the model is ready.
            if (purchasable.Costs == null || purchasable.Costs.Count == 0)
            {
                return true;
            }
            // Player inventory is only checked once ModelManager is initialized. Before that, the
            // method warns and reports false rather than guessing.
            if (ASingleton<Model.ModelManager>.Instance.IsInitialized)
            {
                for (int i = 0; i < purchasable.Costs.Count; ++i)
                {
                    if (!ASingleton<Model.ModelManager>.Instance.Player.HasAmount(purchasable.Costs[i].Item, purchasable.Costs[i].Value, Profile.PlayerInventoryType.Inventory))
                    {
                        return false;
                    }
                }
                return true;
            }
            Zenlevel.Logging.HogLog.LogWarning("Trying to see if unlockable is unlocked before ModelManager is initialized! Returning false.", Zenlevel.HOG.Logging.LogChannel.ItemDatabase);
            return false;
        }

        public static Transactions.Transaction GetTransaction(this IPurchasable purchasable, int ammount = 1)
        {
            Transactions.Transaction transaction = new Transactions.Transaction();

            // Create transaction
            for (int i = 0; i < purchasable.Costs.Count; ++i)
            {
                Transactions.TransactionElement element = new Transactions.TransactionElement(purchasable.Costs[i].Item, purchasable.Costs[i].Value);
                transaction.Debits.Add(element); // Remove element resource values
            }
            // The ammount applies only to the credit, while the debits stay at one unit's costs.
            // For example, ammount 3 with a cost of 10 debits 10 and credits 3.
            transaction.Credits.Add(new Transactions.TransactionElement(purchasable.Id, ammount)); // Add purchased item
            return transaction;
        }
    }
}

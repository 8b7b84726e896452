/*
 * Cheat-menu button that attempts 100 transactions, each crediting 1 of item 7.
 */
using Zenlevel.HOG.CheatMenu;
using UnityEngine;


namespace Zenlevel.HOG.Transactions
{
    public class DebugTransaction : CheatMenu.CheatMenu.Item
    {
        [CheatMenu.CheatMenu.Button("100 Transactions money transactions")]
        public void MakeTransactions()
        {
            // Credits are never checked, so each attempt succeeds and persists and saves on its
            // own.
            for (var i = 0; i < 100; i++)
            {
                var transaction = new Transaction();
                transaction.Credits.Add(
                    new TransactionElement(7, 1)
                );

                TransactionManager.Instance.AttemptTransaction(transaction);
            }
        }
    }
}

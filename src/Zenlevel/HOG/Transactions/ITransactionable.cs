/*
 * Builds a Transaction, with a multiplier that defaults to 1.
 */
using UnityEngine;

namespace Zenlevel.HOG.Transactions
{
    public interface ITransactionable
    {
        Transaction GetTransaction(int multiplier = 1);
    }
}

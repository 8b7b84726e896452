/*
 * Signal dispatched with a transaction whose debits the balance cannot cover.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.Transactions
{
    public class TransactionFailedSignal : ASignal<Transaction> {}
}

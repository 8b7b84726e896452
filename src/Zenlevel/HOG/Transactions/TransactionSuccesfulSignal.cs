/*
 * Signal dispatched with a transaction after its steps have been persisted.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.Transactions
{
    public class TransactionSuccesfulSignal : ASignal<Transaction> {}
}

/*
 * Asset pairing a designer-edited Transaction with an integer id, which stays -1 until set in the
 * inspector; both are exposed read-only.
 */
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;

namespace Zenlevel.HOG.Transactions
{
    [CreateAssetMenu(fileName = "Transaction", menuName = "Data/Transaction")]
    public class TransactionConfiguration : ScriptableObject
    {
        [SerializeField]
        private Transaction setup;

        [SerializeField]
        private int id = -1;

        public int Id { get { return id; } }
        public Transaction TransactionSetup { get { return setup; } }
    }
}

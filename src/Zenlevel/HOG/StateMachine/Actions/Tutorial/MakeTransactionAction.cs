/*
 * Builds a single-element Transaction for Item and Quantity on the chosen inventory and passes it
 * to the transaction manager. The action then finishes, and the result of AttemptTransaction is
 * not checked.
 */
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Profile;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class MakeTransactionAction : FsmStateAction
    {
        public int Item = -1;
        public int Quantity;
        public TransactionStepType TransactionType;
        public PlayerInventoryType Inventory;

        public override void OnEnter()
        {
            Transaction T = new Transaction();
            T.Inventory = Inventory;

            // TransactionType decides the list: Add puts the element in Credits, Remove in Debits
            // and Overwrite in Overwrites. For example, Remove with Item 7 and Quantity 2 yields
            // one debit of 2 of item 7. Any other value leaves all three lists untouched.
            switch (TransactionType)
            {
                case TransactionStepType.Add:
                    T.Credits.Add(new TransactionElement(Item, Quantity));
                    break;
                case TransactionStepType.Overwrite:
                    T.Overwrites.Add(new TransactionElement(Item, Quantity));
                    break;
                case TransactionStepType.Remove:
                    T.Debits.Add(new TransactionElement(Item, Quantity));
                    break;
            }

            TransactionManager.Instance.AttemptTransaction(T);

            Finish();
        }
    }
}

/*
 * Reads the player's count of Item in the chosen inventory and sends IsEqual, IsMore or IsLess
 * against Quantity. This happens once on entry, or every frame while EveryFrame is set.
 */
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Compares an item with a quantity
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckItemAction : FsmStateAction
    {
        public int Item = -1;
        public int Quantity;
        public PlayerInventoryType Inventory;

        public FsmBool EveryFrame;
        public FsmEvent IsEqual;
        public FsmEvent IsMore;
        public FsmEvent IsLess;

        public override void OnEnter()
        {
            Check();

            if (!EveryFrame.Value)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            Check();
        }

        private void Check()
        {
            long itemValue = ModelManager.Instance.Player.GetItemValue(Item, Inventory);

            // Quantity is widened to long for the comparison. For example, with Quantity 3, a
            // stored count of 5 sends IsMore, 3 sends IsEqual and 0 sends IsLess.
            if (itemValue == Quantity)
            {
                Fsm.Event(IsEqual);
            }
            else if (itemValue > Quantity)
            {
                Fsm.Event(IsMore);
            }
            else
            {
                Fsm.Event(IsLess);
            }
        }
    }
}

/*
 * Compares the timer state of an Unlock item with TimerState and sends IsEqual or IsNotEqual, once
 * on entry or every update when EveryFrame is set. The Unlock is looked up once and kept in the
 * unlock field for later checks.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Timer;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    /// <summary>
    /// Checks the timer state on a given item
    /// </summary>
    [ActionCategory("Deadline - Tutorial")]
    public class CheckUnlockTimerAction : FsmStateAction
    {
        public FsmInt UnlockId = -1;

        public FsmBool EveryFrame;

        public TimerState TimerState;
        public FsmEvent IsEqual;
        public FsmEvent IsNotEqual;

        private Unlock unlock;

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
            // Cache item
            if (unlock == null)
            {
                // If the id is not found, an error is logged, the action finishes and no event is
                // sent.
                if (!ModelManager.Instance.ItemDatabase.TryGetItemById(UnlockId.Value, out unlock))
                {
                    Zenlevel.Logging.HogLog.LogError("[CheckTimerStateAction] Unlock not found!", Zenlevel.HOG.Logging.LogChannel.Tutorial);
                    Finish();
                    return;
                }

                if (!unlock.HasTimeBlock)
                {
                    Zenlevel.Logging.HogLog.LogError("[CheckTimerStateAction] Unlock has no time blocker!", Zenlevel.HOG.Logging.LogChannel.Tutorial);
                    Finish();
                }
            }

            // An unlock without a timer object reports TimerState.None, so configuring None
            // matches it. For example, TimerState None against a null Timer sends IsEqual, and
            // against a timer in any other state it sends IsNotEqual.
            TimerState itemTimerState = TimerState.None;
            if (unlock.Timer != null)
            {
                itemTimerState = unlock.Timer.State;
            }

            if (itemTimerState == TimerState)
            {
                Fsm.Event(IsEqual);
            }
            else
            {
                Fsm.Event(IsNotEqual);
            }
        }
    }
}

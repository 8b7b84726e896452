/*
 * On entering the state, dispatches EnableHintsSignal when EnabledState is true and
 * DisableHintsSignal otherwise, then finishes. The action itself keeps no hint state.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
    public class SetHintsEnabledStateAction : FsmStateAction
    {
        public bool EnabledState;
        
        public override void OnEnter()
        {
            if (EnabledState)
            {
                Signals.Get<EnableHintsSignal>().Dispatch();
            }
            else
            {
                Signals.Get<DisableHintsSignal>().Dispatch();
            }
            Finish();
        }
    }
}

/*
 * On state entry, dispatches PhoneRingSignal with the current IsRinging value, then finishes in
 * the same frame.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions {
    [ActionCategory("Deadline")]
    public class PhoneRingAction : FsmStateAction {
        public FsmBool IsRinging;

        public override void OnEnter() {
			Signals.Get<PhoneRingSignal>().Dispatch(IsRinging.Value);
            Finish();
        }
    }
}

/*
 * A PlayMaker tracking action that, on entering its state, dispatches a FunnelEventSignal with its
 * Step and StepName, then finishes at once.
 */
using Zenlevel.HOG.Messaging;

namespace Net.Zenlevel {
	[HutongGames.PlayMaker.ActionCategory("Tracking")]
	public class FunnelEventAction : HutongGames.PlayMaker.FsmStateAction {
        public int Step;
        public string StepName;

        public override void OnEnter() {
            Signals.Get<FunnelEventSignal>().Dispatch(Step, StepName);

            base.Finish();
        }
    }
}

/*
 * On entering the state, dispatches CleanUpStateMachineSignal with the owning GameObject and then
 * finishes immediately.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions {
	[ActionCategory("Deadline")]
	public class CleanUpStateMachineAction : FsmStateAction {

		public override void OnEnter() {
			Signals.Get<CleanUpStateMachineSignal>().Dispatch(Owner);

			Finish();
		}
	}
}

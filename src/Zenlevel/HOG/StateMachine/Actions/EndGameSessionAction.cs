/*
 * Ends the game session by dispatching EndGameSessionSignal with the success and skip-results
 * flags, read when the state is entered, then finishes immediately.
 */
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions {
	[ActionCategory("Deadline")]
	public class EndGameSessionAction : FsmStateAction {

		public FsmBool SessionSuccesful = true;
		public FsmBool SkipResultsScreen = false;

		public EndGameSessionAction() {

		}

		public override void OnEnter() {
			Signals.Get<EndGameSessionSignal>().Dispatch( SessionSuccesful.Value, SkipResultsScreen.Value );
			Finish();
		}
	}
}

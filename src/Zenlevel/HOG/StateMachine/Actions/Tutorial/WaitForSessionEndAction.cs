using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
	public class WaitForSessionEndAction : FsmStateAction
	{
        public FsmEvent OnSuccess;
        public FsmEvent OnFailure;

        private bool registered = false;

		public override void OnEnter()
		{
		    if (!registered)
		    {
		        Signals.Get<GameSessionEndedSignal>().AddListener(OnGameSessionEnded);
		        registered = true;
		    }
		}

	    /// <summary>
	    /// The listener removes itself before firing, so one session end sends at most one event.
	    /// </summary>
	    private void OnGameSessionEnded(bool success)
	    {
	        Signals.Get<GameSessionEndedSignal>().RemoveListener(OnGameSessionEnded);
	        registered = false;
	        Fsm.Event(success ? OnSuccess : OnFailure);
	    }

	    /// <summary>
	    /// The listener is removed on exit whether or not a session ended, so a later session end
	    /// cannot fire into another state.
	    /// </summary>
	    public override void OnExit()
	    {
	        Signals.Get<GameSessionEndedSignal>().RemoveListener(OnGameSessionEnded);
	        registered = false;
	    }
	}
}

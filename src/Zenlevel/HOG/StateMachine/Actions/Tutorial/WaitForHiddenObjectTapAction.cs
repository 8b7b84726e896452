/*
 * Waits in a state for the player to tap hidden objects. OnEnter subscribes to ObjectTappedSignal
 * and OnExit unsubscribes. Each tap is compared with HiddenObjectId to fire either the correct or
 * the wrong event. The action never calls Finish, so only those events or other transitions leave
 * the state.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
	public class WaitForHiddenObjectTapAction : FsmStateAction
	{
        public FsmEvent OnCorrectObjectTapped;
        public FsmEvent OnWrongObjectTapped;
	    public FsmString HiddenObjectId;

	    private bool registered = false;

		public override void OnEnter()
		{
            if (!registered)
            {
                Signals.Get<ObjectTappedSignal>().AddListener(OnHiddenObjectTapped);
            }
		}

        /// <summary>
        /// The second signal argument is ignored. An event fires only if the one matching the
        /// outcome is set: with OnWrongObjectTapped null, a wrong tap does nothing.
        /// </summary>
        private void OnHiddenObjectTapped(HiddenObject hiddenObject, bool arg2)
        {
            if (hiddenObject.Id.Equals(HiddenObjectId.Value) && OnCorrectObjectTapped != null ||
                !hiddenObject.Id.Equals(HiddenObjectId.Value) && OnWrongObjectTapped != null)
            {
                Fsm.Event(hiddenObject.Id == HiddenObjectId.Value ? OnCorrectObjectTapped : OnWrongObjectTapped);
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            Signals.Get<ObjectTappedSignal>().RemoveListener(OnHiddenObjectTapped);
            registered = false;
        }
	}
}

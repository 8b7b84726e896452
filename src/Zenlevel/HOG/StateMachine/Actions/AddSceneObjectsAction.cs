/*
 * PlayMaker state action that dispatches its configured object ids through AddSceneObjectsSignal
 * when the state is entered, then finishes in the same frame.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions {
	[ActionCategory("Deadline")]
	public class AddSceneObjectsAction : FsmStateAction {

		public string[] ObjectIds;

		public override void  OnEnter() {
			Signals.Get<AddSceneObjectsSignal>().Dispatch(ObjectIds);
			Finish();
		}
	}
}

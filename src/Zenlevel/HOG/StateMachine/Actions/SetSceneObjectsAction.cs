/*
 * Dispatches SetSceneObjectsSignal with the HiddenObjectListConfig assigned to the FSM object,
 * then finishes.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.StateMachine.Actions
{

	[ActionCategory("Deadline")]
	public class SetSceneObjectsAction : FsmStateAction
	{
		[ObjectType(typeof(HiddenObjectListConfig))]
		public FsmObject HiddenObjectListConfig;

		public override void OnEnter()
		{
			// The as-cast yields null when the FSM object is not a HiddenObjectListConfig, and
			// that null is what gets dispatched.
			Signals.Get<SetSceneObjectsSignal>().Dispatch(HiddenObjectListConfig.Value as HiddenObjectListConfig);
			Finish ();
		}
    }
}

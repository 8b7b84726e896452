/*
 * Instantiates the GameObject held in TrackingFsm and parents the copy under this FSM's owner,
 * then finishes immediately.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
	public class SpawnTrackerAction : FsmStateAction
	{
		public FsmGameObject TrackingFsm;

		public override void OnEnter()
		{
		    GameObject fsm = GameObject.Instantiate(TrackingFsm.Value);
		    // As a child of the owner, the copy is destroyed along with the owner. SetParent keeps
		    // the copy's world position by default.
		    fsm.transform.SetParent(Owner.transform);
			Finish();
		}
	}
}

/*
 * A PlayMaker action that keeps its state from finishing until time seconds pass. It counts scaled
 * frame time, or unscaled time since entry when realTime is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Delays a State from finishing by the specified time. NOTE: Other actions continue, but FINISHED can't happen before Time.")]
	public class Wait : FsmStateAction
	{
		[RequiredField]
		public FsmFloat time;
		public FsmEvent finishEvent;
		public bool realTime;
		
		float startTime;
		float timer;
		
		public override void Reset()
		{
			time = 1f;
			finishEvent = null;
			realTime = false;
		}
		
		public override void OnEnter()
		{
			// Zero or negative time fires finishEvent and finishes at once, so no timing starts.
			if (time.Value <= 0f)
			{
				Fsm.Event(finishEvent);
				Finish();
				return;
			}
			
			startTime = FsmTime.RealtimeSinceStartup;
			timer = 0f;
		}
		
		public override void OnUpdate()
		{
			if (realTime)
			{
				timer = FsmTime.RealtimeSinceStartup - startTime;
			}
			else
			{
				timer += Time.deltaTime;
			}
			
			if (timer >= time.Value)
			{
				// With time 2, the first update where timer reaches 2 finishes, then sends the
				// event if one is set.
				Finish();
				
				if (finishEvent != null)
				{
					Fsm.Event(finishEvent);
				}
			}
		}
	}
}

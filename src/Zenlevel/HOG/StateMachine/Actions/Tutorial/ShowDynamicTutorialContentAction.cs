/*
 * Asks the tutorial UI to show dynamic content. On entering the state it packs the template,
 * screen quadrant and current offset value into a DynamicUIElementVO and dispatches
 * TutorialDynamicElementSignal. It then finishes without waiting for the content to appear.
 */
using System.Diagnostics;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using UnityEngine;
using HutongGames.PlayMaker;
using Zenlevel.HOG.UI.Tutorial;
using Debug = UnityEngine.Debug;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
	public class ShowDynamicTutorialContentAction : FsmStateAction
	{
	    public RectTransform Template;
	    public ScreenQuadrant Quadrant;
	    public FsmVector2 Offset;

		public override void OnEnter()
		{
		    // Offset.Value is read at entry, so later changes to the FSM variable don't move
		    // content that is already shown.
		    DynamicUIElementVO obj = new DynamicUIElementVO() {Template = Template, Quadrant = Quadrant, Offset = Offset.Value};
            Signals.Get<TutorialDynamicElementSignal>().Dispatch(obj);
			Finish();
		}
	}
}

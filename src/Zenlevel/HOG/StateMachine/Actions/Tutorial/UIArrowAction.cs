/*
 * Sends a TutorialArrowSignal carrying the selected object, offset, bob amplitude and speed and
 * relative position. The action finishes right away whether or not an arrow was requested.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	public class UIArrowAction : ATutorialHighlightAction
	{
	    public FsmVector2 Offset;
	    public TooltipPosition Position;
    	/// <summary>
    	/// FsmFloat converts implicitly from float, giving defaults of amplitude 1 and speed 5.
    	/// </summary>
    	public FsmFloat Amplitude = 1f;
    	public FsmFloat Speed = 5f;

		protected override void Process()
		{
			// With no selected object, no signal is sent, but Finish still runs so the state
			// doesn't stall.
			if (selectedObject != null)
			{
			    ObjectHighlightVO highlightVo = new ObjectHighlightVO();
			    highlightVo.Target = selectedObject;
			    highlightVo.Offset = Offset.Value;
			    highlightVo.Amplitude = Amplitude.Value;
			    highlightVo.Speed = Speed.Value;
			    highlightVo.RelativePosition = Position;
                Signals.Get<TutorialArrowSignal>().Dispatch(highlightVo);
			}
		    Finish();
		}
	}
}

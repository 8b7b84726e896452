/*
 * Requests a tutorial callout for the object selected by the highlight base class. Process copies
 * the localisation key, quadrant, offset, relative position and preferred width into a CalloutVO.
 * It dispatches that VO on TutorialCalloutSignal and finishes without waiting.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
	public class TutorialCalloutAction : ATutorialHighlightAction
	{
		public FsmString LocaKey;
		public ScreenQuadrant Quadrant;
		public FsmVector2 Offset;
		public TooltipPosition RelativePosition;
        /// <summary>
        /// Plain float rather than an FSM variable, so it cannot be bound to a variable and
        /// defaults to 500.
        /// </summary>
        public float PreferredWidth = 500f;

		protected override void Process()
		{
            CalloutVO marker = new CalloutVO();
			marker.Offset = Offset.Value;
			marker.Quadrant = Quadrant;
			marker.RelativePosition = RelativePosition;
			marker.Target = selectedObject;
			marker.MessageLocaId = LocaKey.Value;
            marker.PreferredWidth = PreferredWidth;
			Signals.Get<TutorialCalloutSignal>().Dispatch(marker);
            Finish();
        }
	}
}

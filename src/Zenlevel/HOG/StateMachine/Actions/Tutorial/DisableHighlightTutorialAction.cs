/*
 * Sends TutorialHighlightSignal with a new ObjectHighlightVO that carries only HighlightId and
 * IsOn set to false, so the highlight with that id is switched off without needing a target
 * element. Finishes at once.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI.Tutorial;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class DisableHighlightTutorialAction : FsmStateAction
    {
        public FsmInt HighlightId;

        public override void OnEnter()
        {
            base.OnEnter();

            var vo = new ObjectHighlightVO();
            vo.Id = HighlightId.Value;
            vo.IsOn = false;
            Signals.Get<TutorialHighlightSignal>().Dispatch(vo);

            Finish();
        }
    }
}

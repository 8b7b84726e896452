/*
 * Broadcasts ClearTutorialArrowsSignal with no arguments so that listeners can remove placed
 * tutorial arrows, then finishes in the same call.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class ClearTutorialArrowsAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();

            Signals.Get<ClearTutorialArrowsSignal>().Dispatch();

            Finish();
        }
    }
}

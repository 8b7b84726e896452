/*
 * Broadcasts ClearTutorialDynamicElementsSignal with no arguments so that listeners can remove
 * dynamic tutorial elements, then finishes in the same call.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class ClearDynamicTutorialElementsAction : FsmStateAction
    {
        public override void OnEnter()
        {
            Signals.Get<ClearTutorialDynamicElementsSignal>().Dispatch();

            Finish();
        }
    }
}

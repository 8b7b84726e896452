/*
 * Broadcasts ClearTutorialCalloutsSignal with no arguments so that listeners can remove tutorial
 * callouts, then finishes in the same call.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class ClearTutorialCalloutsAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();

            Signals.Get<ClearTutorialCalloutsSignal>().Dispatch();

            Finish();
        }
    }
}

/*
 * Calls FinishTutorial on the owner's TutorialStateMachineComponent, which the owner must carry,
 * then finishes the action.
 */
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    public class FinishTutorialAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();

            Owner.GetComponent<TutorialStateMachineComponent>().FinishTutorial();

            Finish();
        }
    }
}

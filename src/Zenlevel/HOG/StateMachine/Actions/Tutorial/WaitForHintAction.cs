/*
 * Finishes the action when the first HintTriggeredSignal arrives after entering the state. The
 * listener is added in OnEnter and removed in OnExit, and the hint itself is ignored.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
    [ActionCategory("Deadline - Tutorial")]
    public class WaitForHintAction : FsmStateAction
    {
        private bool registered = false;

        public override void OnEnter()
        {
            if (!registered)
            {
                Signals.Get<HintTriggeredSignal>().AddListener(OnHintTriggered);
            }
        }

        private void OnHintTriggered(Hint hint)
        {
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            Signals.Get<HintTriggeredSignal>().RemoveListener(OnHintTriggered);
            registered = false;
        }
    }
}

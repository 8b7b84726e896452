/*
 * PlayMaker action that dispatches a character transition and keeps its state running until a
 * transition-finished signal arrives. It then unsubscribes and finishes. It waits for that signal
 * whatever WaitUltilFinishes holds; the flag is only passed along with the dispatch.
 */
using HutongGames.PlayMaker;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class CharacterTransitionAction : FsmStateAction
    {
        public ACharacterTransition CharacterTransition;
        public bool Left;
        public bool WaitUltilFinishes = true;

        public override void OnEnter()
        {
            Signals.Get<CharacterTransitionFinishedSignal>().AddListener(OnAnimationFinished);
            Signals.Get<CharacterTransitionSignal>().Dispatch(CharacterTransition, Left, WaitUltilFinishes);
        }

        private void OnAnimationFinished()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            Signals.Get<CharacterTransitionFinishedSignal>().RemoveListener(OnAnimationFinished);

            Finish();
        }
    }
}

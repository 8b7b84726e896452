/*
 * Sends the character asset on SetCharacterInDialogueSignal, with which box it goes in and whether
 * it animates, then finishes at once.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class SetCharacterInDialogueAction : FsmStateAction
    {
        public DialogueCharacterConfiguration Character;
        public FsmBool AnimateIn = true;
        public FsmBool IsRightBox;

        public override void OnEnter()
        {
            // The two booleans go in the order right-box, then animate-in; listeners must read
            // them in that order.
            Signals.Get<SetCharacterInDialogueSignal>().Dispatch(this.Character, IsRightBox.Value, AnimateIn.Value);
            Finish();
        }
    }
}

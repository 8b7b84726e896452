/*
 * Sends a phone chat entry that carries a localization key and a Time string, then waits for
 * PhoneChatLineFinishedSignal before it unsubscribes and finishes.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class PhoneChatPhotoAction : FsmStateAction
    {
        public FsmString LocalizationKey;
        public string Time;
        
        public override void OnEnter()
        {
            Signals.Get<PhoneChatLineFinishedSignal>().AddListener(OnLineFinished);

            // MessageType keeps its default value and Sprite stays null, because only the key and
            // the time are set.
            DialogueBoxVO dialogueBox = new DialogueBoxVO
            {
                LocalizationValue = LocalizationKey.Value,
                Time = Time,
            };
            Signals.Get<ShowPhoneChatBoxSignal>().Dispatch(dialogueBox);
        }

        protected void Cleanup()
        {
            Signals.Get<PhoneChatLineFinishedSignal>().RemoveListener(OnLineFinished);
            Finish();
        }

        /// <summary>
        /// Finishes whether or not the line was skipped.
        /// </summary>
        protected void OnLineFinished(bool skip) => Cleanup();
    }
}

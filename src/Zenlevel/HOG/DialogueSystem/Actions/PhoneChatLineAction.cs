/*
 * Shows one phone chat line and holds the state until the line is reported finished. OnEnter
 * subscribes to PhoneChatLineFinishedSignal, then sends a DialogueBoxVO holding the key, message
 * type and sprite on ShowPhoneChatBoxSignal.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class PhoneChatLineAction : FsmStateAction
    {
        public FsmString LocalizationKey;
        public SMSMessageType MessageType;
        [ObjectType(typeof(Sprite))]
        public FsmObject Sprite;

        public override void OnEnter()
        {
            Signals.Get<PhoneChatLineFinishedSignal>().AddListener(OnLineFinished);

            // Fields that are not set here keep their defaults: Character, transitions and Time
            // are null, and the booleans are false.
            DialogueBoxVO dialogueBox = new DialogueBoxVO
            {
                LocalizationValue = LocalizationKey.Value,
                MessageType = MessageType,
                Sprite = Sprite.Value as Sprite,
            };
            Signals.Get<ShowPhoneChatBoxSignal>().Dispatch(dialogueBox);
        }

        protected void Cleanup()
        {
            Signals.Get<PhoneChatLineFinishedSignal>().RemoveListener(OnLineFinished);
            Finish();
        }

        /// <summary>
        /// The skip flag is ignored, so a skipped line and a completed line both finish the action.
        /// </summary>
        protected void OnLineFinished(bool skip) => Cleanup();
    }
}

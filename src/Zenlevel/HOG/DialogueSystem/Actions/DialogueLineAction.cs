/*
 * PlayMaker action that shows one dialogue line. On entering, it resolves the localization key and
 * packs the text, speed, transitions and speaker into value objects, then dispatches them to the
 * dialogue box. It stays active until the line-finished signal arrives, then unsubscribes and
 * finishes.
 */
using UnityEngine;
using Zenlevel.HOG.Messaging;
using Zenlevel.Loca;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [HutongGames.PlayMaker.ActionCategory("Deadline - Narrative")]
    public class DialogueLineAction : HutongGames.PlayMaker.FsmStateAction
    {
        public string LocalizationKey;
        public string CharacterName;
        public string CharacterPortrait;
        public DialogueSpeedType Speed;
        public bool RevertToDefault;
        public ACharacterTransition OutTransition;
        public ACharacterTransition InTransition;

        public override void OnEnter()
        {
            // The listener is added before the dispatch, so a line that finishes during the
            // dispatch still ends the action.
            Signals.Get<DialogueLineFinishedSignal>().AddListener(OnLineFinished);
            DialogueBoxVO dialogueBox = new DialogueBoxVO();
            dialogueBox.LocalizationValue = Zenlevel.Loca.Localization.GetLocaText(LocalizationKey, null);
            dialogueBox.Speed = Speed;
            dialogueBox.RevertToDefault = RevertToDefault;
            dialogueBox.InTransition = InTransition;
            dialogueBox.OutTransition = OutTransition;
            
            DialogueCharacterVO character = new DialogueCharacterVO();
            character.CharacterName = CharacterName;
            character.Portrait = CharacterPortrait;

            dialogueBox.Character = character;

            Signals.Get<ShowDialogueBoxSignal>().Dispatch(dialogueBox);
        }

        /// <summary>
        /// The skip flag is ignored, so a skipped line and a completed line both end the action.
        /// </summary>
        protected void OnLineFinished(bool skip)
        {
            Cleanup();
        }

        protected virtual void Cleanup()
        {
            Signals.Get<DialogueLineFinishedSignal>().RemoveListener(OnLineFinished);

            Finish();
        }
    }
}

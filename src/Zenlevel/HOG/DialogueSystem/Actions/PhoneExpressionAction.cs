/*
 * Sends the CharacterPortrait string on SetSMSExpressionActionSignal and finishes at once.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class PhoneExpressionAction : FsmStateAction
    {
        public string CharacterPortrait;

        [HideInInspector]
        public string CharacterName = "PaigeSMS";

        public override void OnEnter()
        {
            Signals.Get<SetSMSExpressionActionSignal>().Dispatch(this.CharacterPortrait);
            Finish();
        }
    }
}

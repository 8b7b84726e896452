/*
 * Sends the status colour on SetPhoneOnlineStatusSignal and finishes at once; the colour defaults
 * to red.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class SetPhoneOnlineStatusAction : FsmStateAction
    {
        public FsmColor status = new FsmColor(Color.red);

        public override void OnEnter()
        {
            Signals.Get<SetPhoneOnlineStatusSignal>().Dispatch(status.Value);
            Finish();
        }
    }
}

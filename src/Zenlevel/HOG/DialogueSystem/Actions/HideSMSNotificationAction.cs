/*
 * Sends HideSMSNotificationSignal with no payload and finishes at once.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class HideSMSNotificationAction : FsmStateAction
    {
        public override void OnEnter()
        {
            Signals.Get<HideSMSNotificationSignal>().Dispatch();
            Finish();
        }
    }
}

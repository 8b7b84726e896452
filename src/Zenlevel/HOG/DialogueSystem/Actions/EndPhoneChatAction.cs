/*
 * Sends EndPhoneChatSignal and holds the state until PhoneChatClosedSignal arrives; Cleanup then
 * unsubscribes and finishes.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class EndPhoneChatAction : FsmStateAction
    {
        public override void OnEnter()
        {
            Signals.Get<EndPhoneChatSignal>().Dispatch();
            Signals.Get<PhoneChatClosedSignal>().AddListener(OnPhoneChatClosed);
        }

        /// <summary>
        /// The listener is removed before Finish so that a later close cannot finish this action
        /// again.
        /// </summary>
        protected void Cleanup()
        {
            Signals.Get<PhoneChatClosedSignal>().RemoveListener(OnPhoneChatClosed);
            Finish();
        }

        protected void OnPhoneChatClosed() => Cleanup();
    }
}

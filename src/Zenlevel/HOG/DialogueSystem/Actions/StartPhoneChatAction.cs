/*
 * Opens SMSPanel and starts a phone chat, then holds the state until PhoneCallAcceptedSignal
 * arrives. It subscribes before sending StartNarrativeFSMSignal and StartPhoneChatSignal, so an
 * acceptance raised during those dispatches is not missed.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class StartPhoneChatAction : FsmStateAction
    {
        public SMSCharacterConfiguration SMSCharacter;
        public bool StartTheCall;

        public override void OnEnter()
        {
            UIManager.Instance.ShowPanel("SMSPanel");
            Signals.Get<PhoneCallAcceptedSignal>().AddListener(OnCallAccepted);
            Signals.Get<StartNarrativeFSMSignal>().Dispatch(Fsm.GameObjectName);
            // StartTheCall travels as the signal's boolean, next to the character asset.
            Signals.Get<StartPhoneChatSignal>().Dispatch(SMSCharacter, StartTheCall);
        }

        protected void Cleanup()
        {
            Signals.Get<PhoneCallAcceptedSignal>().RemoveListener(OnCallAccepted);
            // The listener is removed before Finish so that a later accepted call cannot finish
            // this action again.
            Finish();
        }

        protected void OnCallAccepted() => Cleanup();
    }
}

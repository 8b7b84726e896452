/*
 * Stops the in-game cutscene audio snapshot, sends EndDialogueSignal and then holds the state
 * until DialoguePanelClosedSignal arrives.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class EndDialogueAction : FsmStateAction
    {
        public override void OnEnter()
        {
            HOGAudioManager.Instance.StopEvent("snapshot:/cutscene_ingame", true);
            Signals.Get<EndDialogueSignal>().Dispatch();

            Signals.Get<DialoguePanelClosedSignal>().AddListener(DialoguePanelClosed);
        }

        private void DialoguePanelClosed()
        {
            // Unsubscribing before Finish keeps a later panel close from finishing this action
            // again.
            Signals.Get<DialoguePanelClosedSignal>().RemoveListener(DialoguePanelClosed);
            Finish();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Removes the listener as well when the state is left before the panel closes.
            Signals.Get<DialoguePanelClosedSignal>().RemoveListener(DialoguePanelClosed);
        }

    }
}

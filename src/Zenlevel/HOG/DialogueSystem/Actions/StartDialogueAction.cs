/*
 * Starts a dialogue in a fixed order. It plays the cutscene audio snapshot, shows DialoguePanel,
 * sends StartDialogueSignal, announces the owning FSM's GameObject name and finishes without
 * waiting.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class StartDialogueAction : FsmStateAction
    {
        public override void OnEnter()
        {
            HOGAudioManager.Instance.PlayEvent("snapshot:/cutscene_ingame");
            UIManager.Instance.ShowPanel("DialoguePanel");
            Signals.Get<StartDialogueSignal>().Dispatch();
            Signals.Get<StartNarrativeFSMSignal>().Dispatch(Fsm.GameObjectName);
            Finish();
        }
    }
}

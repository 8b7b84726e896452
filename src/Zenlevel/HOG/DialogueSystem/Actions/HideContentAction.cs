/*
 * Sends HideContentActionSignal and finishes at once; the VO carries only the position and delay,
 * so Sprite stays null and Label stays empty.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class HideContentAction : FsmStateAction
    {
        public DisplayContentAction.Position ContentPosition = DisplayContentAction.Position.Center;
        public float Delay = 0.5f;

        public override void OnEnter()
        {
            DialogueContentVO contentVO = new DialogueContentVO();
            contentVO.Position = this.ContentPosition;
            contentVO.Delay = Delay;

            Signals.Get<HideContentActionSignal>().Dispatch(contentVO);
            Finish();
        }
    }
}

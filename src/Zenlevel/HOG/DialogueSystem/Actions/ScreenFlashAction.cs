/*
 * Asks for a screen flash with the given colour, duration and delay. The action then either
 * finishes at once or waits for ScreenFlashEndedSignal.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class ScreenFlashAction : FsmStateAction
    {
        public Color Color = Color.white;
        public float Duration = 0.25f;
        public float Delay = 0.1f;
        public bool WaitForFinish;

        public override void OnEnter()
        {
            Signals.Get<DisplayScreenFlashSignal>().Dispatch(Color, Duration, Delay);

            // With WaitForFinish set, the state stays active until the flash ends; otherwise the
            // flow moves on while the flash plays.
            if (WaitForFinish)
            {
                Signals.Get<ScreenFlashEndedSignal>().AddListener(OnFlashEnded);
            }
            else
            {
                Finish();
            }
        }

        void OnFlashEnded()
        {
            // The listener is removed before Finish so that a later flash cannot finish this
            // action again.
            Signals.Get<ScreenFlashEndedSignal>().RemoveListener(OnFlashEnded);
            Finish();
        }
    }
}

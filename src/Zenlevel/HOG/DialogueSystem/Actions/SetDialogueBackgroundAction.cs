/*
 * Sends a background sprite, a blur level and a colour-correction setting on
 * ChangeDialogueBackgroundSignal, then finishes at once.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class SetDialogueBackgroundAction : FsmStateAction
    {
        [ObjectType(typeof(Sprite))]
        public FsmObject Sprite;
        public ColorCorrectionCurvesRGB colorCorrection;
        public int blurLevel = 2;

        public override void OnEnter()
        {
            // The sprite is null when unset or not a Sprite; blurLevel defaults to 2.
            Signals.Get<ChangeDialogueBackgroundSignal>().Dispatch(Sprite.Value as Sprite, blurLevel, colorCorrection);
            Finish();
        }
    }
}

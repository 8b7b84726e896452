/*
 * Sends the chosen sprite on SetSMSBackgroundActionSignal and finishes at once; the sprite is null
 * when unset or not a Sprite.
 */
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class SetSMSBackgroundAction : FsmStateAction
    {
        [ObjectType(typeof(Sprite))]
        public FsmObject Sprite;

        public override void OnEnter()
        {
            Signals.Get<SetSMSBackgroundActionSignal>().Dispatch(Sprite.Value as Sprite);
            Finish();
        }
    }
}

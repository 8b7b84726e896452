/*
 * A PlayMaker action that copies its inspector fields into a DialogueContentVO, sends it on
 * DisplayContentActionSignal and finishes at once, without waiting for the content to appear.
 */
using System;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions
{
    [ActionCategory("Deadline - Narrative")]
    public class DisplayContentAction : FsmStateAction
    {
        /// <summary>
        /// Also used by HideContentAction and DialogueContentVO; None is the first member, so
        /// default(Position) is None.
        /// </summary>
        public enum Position
        {
            None,
            Left,
            Center,
            Right
        }

        [ObjectType(typeof(Sprite))]
        public FsmObject Sprite;
        public Position ContentPosition = Position.Center;
        public float Delay = 0.5f;
        public string Label = String.Empty;
        

        public override void OnEnter()
        {
            DialogueContentVO contentVO = new DialogueContentVO();
            contentVO.Label = Label;
            // The as cast yields null when the object is unset or is not a Sprite, so listeners
            // may receive a null sprite.
            contentVO.Sprite = Sprite.Value as Sprite;
            contentVO.Position = this.ContentPosition;
            contentVO.Delay = Delay;

            Signals.Get<DisplayContentActionSignal>().Dispatch(contentVO);
            Finish();
        }
    }
}

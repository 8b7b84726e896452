/*
 * Shows a time card and holds the FSM state until the display reports that it is finished. OnEnter
 * subscribes to DialogueTimeCardFinishedSignal, then sends a DialogueTimeCardVO built from the
 * inspector fields. When the finish signal arrives, the handler unsubscribes and then calls
 * Finish.
 */
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Messaging;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem.Actions {
    /// <summary>
    /// Shows a time card with a background and localized text on screen
    /// </summary>
    [ActionCategory("Deadline - Narrative")]
    public class DisplayDialogueTimeCardAction : FsmStateAction {
        public string LocalizationKey;

        public Sprite Background;

        public float Duration = 0f;

        public override void OnEnter() {
            // Subscribing before the dispatch means a finish signal raised during the dispatch
            // itself is still caught.
            Signals.Get<DialogueTimeCardFinishedSignal>().AddListener(OnDialogueTimeCardFinished);
            Signals.Get<DisplayDialogueTimeCardSignal>().Dispatch(new DialogueTimeCardVO(this.Duration, this.Background, this.LocalizationKey));
        }

        private void OnDialogueTimeCardFinished() {
            Cleanup();
            Finish();
        }

        /// <summary>
        /// Removes the finish listener so that a later time card cannot call Finish on this action
        /// again.
        /// </summary>
        public void Cleanup() {
            Signals.Get<DialogueTimeCardFinishedSignal>().RemoveListener(OnDialogueTimeCardFinished);
        }
    }

    /// <summary>
    /// The payload of DisplayDialogueTimeCardSignal; the constructor takes duration, sprite and key
    /// in that order.
    /// </summary>
    public struct DialogueTimeCardVO {
        public float Duration;
        public Sprite sprite;
        public string LocalizationKey;

        public DialogueTimeCardVO(float duration, Sprite sprite, string localizationKey) {
            this.Duration = duration;
            this.sprite = sprite;
            this.LocalizationKey = localizationKey;
        }
    }
}

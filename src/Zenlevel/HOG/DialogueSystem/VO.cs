/*
 * Serializable payloads carried by the dialogue signals. DialogueBoxVO serves both dialogue lines
 * and phone chat entries, and each sender fills only the fields it needs. DialogueContentVO
 * carries content that is shown or hidden at a screen position.
 */
using System;
using Zenlevel.HOG.DialogueSystem.Actions;
using Zenlevel.HOG.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.DialogueSystem
{
    [Serializable]
    public class DialogueBoxVO
    {
        public string LocalizationValue;
        public DialogueCharacterVO Character;
        public DialogueSpeedType Speed;

        // dialogue transitions
        public ACharacterTransition InTransition;
        public ACharacterTransition OutTransition;

        public string Time;

        public Sprite Sprite;
        public SMSMessageType MessageType;

        public bool WaitUserInput;
        public bool RevertToDefault;
    }

    [Serializable]
    public class DialogueCharacterVO
    {
        public string CharacterName;
        public string Portrait = string.Empty;
        /// <summary>
        /// Uses the UI event-system MoveDirection enum for facing.
        /// </summary>
        public MoveDirection FacingDirection;
    }

    [Serializable]
    public class DialogueContentVO
    {
        public Sprite Sprite;
        /// <summary>
        /// The defaults match DisplayContentAction, so a VO that sets only position and delay still
        /// has an empty label.
        /// </summary>
        public string Label = string.Empty;
        public DisplayContentAction.Position Position = DisplayContentAction.Position.Center;
        public float Delay = 0.5f;
    }
}

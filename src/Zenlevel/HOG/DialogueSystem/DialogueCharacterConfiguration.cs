/*
 * Inspector-edited data for a dialogue character: a name and a list of portraits. Each portrait
 * pairs an expression key with a sprite and an offset. All properties are read-only and return the
 * serialized fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem
{
    /// <summary>
    /// One expression of a character; nothing here checks that each ExpressionKey is unique.
    /// </summary>
    [Serializable]
    public class DialogueCharacterPortrait
    {
        [SerializeField]
        private string expressionKey;

        [SerializeField]
        private Sprite expressionSprite;

        [SerializeField]
        private Vector2 offset;

        public string ExpressionKey
        {
            get { return expressionKey; }
        }

        public Sprite ExpressionSprite
        {
            get { return expressionSprite; }
        }

        public Vector2 Offset
        {
            get { return offset; }
        }
    }

    /// <summary>
    /// A character asset that is created from the asset menu.
    /// </summary>
    [CreateAssetMenu(fileName = "Character", menuName = "Configuration/Narrative/Narrative Character")]
    public class DialogueCharacterConfiguration : ScriptableObject
    {
        [SerializeField]
        private string characterName;

        [SerializeField]
        private List<DialogueCharacterPortrait> portraits;

        public string CharacterName
        {
            get { return characterName; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so any change a caller makes to it changes
        /// the asset's data.
        /// </summary>
        public List<DialogueCharacterPortrait> Portraits
        {
            get { return portraits; }
        }
    }
}

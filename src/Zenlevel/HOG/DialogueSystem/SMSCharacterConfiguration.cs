/*
 * Inspector-edited data for an SMS contact: a display name and an icon, exposed as read-only
 * properties.
 */
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem
{
    [CreateAssetMenu(fileName = "SMSCharacter", menuName = "Configuration/Narrative/Narrative SMS Character")]
    public class SMSCharacterConfiguration : ScriptableObject
    {
        [SerializeField]
        private string characterName;

        [SerializeField]
        private Sprite characterIcon;

        public string CharacterName
        {
            get { return characterName; }
        }

        public Sprite CharacterIcon
        {
            get { return characterIcon; }
        }
    }
}

/*
 * Asset holding an ordered list of character entries edited in the inspector. Each entry stores a
 * character item id and turns it into a Character item from the model's item database on first
 * read. The item is kept in a field that is not serialized.
 */
using System;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Config
{
    [CreateAssetMenu(fileName = "CharactersConfig", menuName = "Configuration/CharactersConfig")]
    public class CharactersConfig : ScriptableObject
    {
        [SerializeField] private CharacterListConfig characters;

        public CharacterListConfig Characters { get { return characters; } }
    }

    /// <summary>
    /// Concrete subclass of the generic reorderable list, so the serialized field has a non-generic
    /// type.
    /// </summary>
    [Serializable]
    public class CharacterListConfig : Inventory.Items.ReorderableList<CharacterListEntry>
    {
    }

    [System.Serializable]
    public class CharacterListEntry : AReorderableListEntry
    {
        [SerializeField]
        [ForeignKey(typeof(Inventory.Items.Character))]
        private int character;
        private Inventory.Items.Character characterItem;

        #region properties
        public int CharacterId
        {
            get { return character; }
        }

        public Inventory.Items.Character Character
        {
            get
            {
                // Any read while the cache is empty repeats the lookup. An id the database lacks
                // therefore logs the error on every read.
                if (characterItem == null)
                {
                    if (!Model.ModelManager.Instance.ItemDatabase.TryGetItemById(character, out characterItem))
                    {
                        Zenlevel.Logging.HogLog.LogError("Invalid item assigned to character in characters configuration!", Logging.LogChannel.Gameplay);
                    }
                }

                return characterItem;
            }
        }
        #endregion properties
    }
}

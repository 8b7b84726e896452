/*
 * Defines a serializable entry pairing a string key with a Sprite, kept in private
 * Unity-serialized fields behind plain get and set properties, and a non-generic reorderable list
 * type whose items are these entries.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    [Serializable]
    public class KeyValueStringImageEntry : AReorderableListEntry
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private Sprite value;


        public string Key{
            get {
                return this.key;
            }
            set {
                this.key = value;
            }
        }

        public Sprite Value{
            get {
                return this.value;
            }
            set {
                this.value = value;
            }
        }
    }

    [Serializable]
    public class ReorderableListStringImage : ReorderableList<KeyValueStringImageEntry>
    {
    }


}

/*
 * Defines a serializable pair of an integer key and an integer value for reorderable lists, kept
 * in private Unity-serialized fields behind plain get and set properties, plus a non-generic list
 * type holding these entries.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    [Serializable]
    public class KeyValueIntEntry : AReorderableListEntry
	{
        [SerializeField]
        private int key;
        [SerializeField]
        private int value;


        public int Key{
            get {
                return this.key;
            }
            set {
                this.key = value;
            }
        }

        public int Value{
            get {
                return this.value;
            }
            set {
                this.value = value;
            }
        }

    }

    [Serializable]
    public class ReorderableListKeyValueInt : ReorderableList<KeyValueIntEntry>
    {
    }

}

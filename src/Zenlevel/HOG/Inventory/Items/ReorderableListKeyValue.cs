/*
 * A string key and value pair kept in private serialized fields, plus a list of such pairs under a
 * non-generic type name. Nothing checks that keys are unique, so duplicate keys may coexist.
 */
namespace Zenlevel.HOG.Inventory.Items
{
    using System;

    [Serializable]
    public class KeyValueStringEntry : AReorderableListEntry
    {
        [UnityEngine.SerializeField]
        private string key;

        [UnityEngine.SerializeField]
        private string value;

        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                this.key = value;
            }
        }

        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }
    }

    [Serializable]
    public class ReorderableListKeyValueString : ReorderableList<KeyValueStringEntry>
    {
    }
}

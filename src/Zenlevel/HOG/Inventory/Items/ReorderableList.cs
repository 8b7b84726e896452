/*
 * Serializable generic list whose Count and indexer both read through Items, so replacing Items
 * swaps the whole contents.
 */
namespace Zenlevel.HOG.Inventory.Items
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class ReorderableList<T> : AReorderableList where T : AReorderableListEntry
    {
        [UnityEngine.SerializeField]
        private List<T> items = new List<T>();

        public List<T> Items
        {
            get
            {
                return items;
            }

            set
            {
                // Accepts null, after which Count and the indexer throw; out-of-range indexes
                // throw as List<T> does.
                items = value;
            }
        }


        public override int Count
        {
            get
            {
                return Items.Count;
            }
        }

        public T this[int i]
        {
            get
            {
                return Items[i];
            }
            set
            {
                Items[i] = value;
            }
        }
    }
}

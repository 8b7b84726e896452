/*
 * Serializable base for list wrappers; by default it reports a MaxAmount of -1 and a Count of 0,
 * which subclasses override.
 */
using System;

namespace Zenlevel.HOG.Inventory.Items
{
    [Serializable]
    public abstract class AReorderableList
    {
        public virtual int MaxAmount
        {
            get
            {
                return -1;
            }
        }

        public virtual int Count
        {
            get
            {
                return 0;
            }
        }
    }
}

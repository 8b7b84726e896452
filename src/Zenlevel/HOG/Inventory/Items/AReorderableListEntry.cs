/*
 * Empty serializable base that every entry type of ReorderableList<T> must derive from.
 */
namespace Zenlevel.HOG.Inventory.Items
{
    using System;

    [Serializable]
    public abstract class AReorderableListEntry
    {
    }
}

/*
 * Lookup by id into a typed out item, adding items, and filtering by type.
 */
namespace Zenlevel.HOG.Inventory.Items
{
    public interface IItemContainer
    {
        bool TryGetItemById<T>(int id, out T item) where T : Item;
        void AddItem(Item item);
        Item[] AllItems(ItemType filter);
    }
}

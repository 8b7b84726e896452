/*
 * An inventory is itself an item, holding items, allowed types and capacity.
 */
namespace Zenlevel.HOG.Inventory
{
    public interface IInventory : IItem
    {
        IItem[] Items { get; set; }
        ItemType[] ValidTypes { get; set; }
        int Capacity { get; set; }
    }
}

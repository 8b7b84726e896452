/*
 * Contracts for items with costs and an id, and items unlocked by another item's id.
 */
namespace Zenlevel.HOG.Inventory.Items
{
    public interface IPurchasable
    {
        ReorderableListValue Costs { get; }
        int Id { get; }
    }
    
    public interface IUnlockable
    {
        int UnlockedByItemId { get; }
    }
}

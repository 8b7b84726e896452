/*
 * Step kinds for add, remove or overwrite, and three player collections: inventory, timers and
 * notifications.
 */
namespace Zenlevel.HOG.Profile
{
    public enum TransactionStepType
    {
        None = 0,
        Add,
        Remove,
        Overwrite
    }
    
    public enum PlayerInventoryType
    {
        Inventory = 0,
        Timers,
        Notifications
    }
}

/*
 * Adds IsUnlocked to any IUnlockable. An UnlockedByItemId of -1 always counts as unlocked.
 * Otherwise the item is unlocked only if the player's inventory holds that unlock item. Before
 * ModelManager is initialized, it logs a warning and returns false.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.Logging;

namespace Zenlevel.HOG.Inventory.Items
{
    public static class IUnlockableExtensions
    {
        public static bool IsUnlocked(this IUnlockable unlockable)
        {
            if(unlockable.UnlockedByItemId == -1)
            {
                return true;
            }
            if(ModelManager.Instance.IsInitialized)
            {
                return ModelManager.Instance.Player.HasItem(unlockable.UnlockedByItemId, PlayerInventoryType.Inventory);
            }
            else
            {
                HogLog.LogWarning("Trying to see if unlockable is unlocked before ModelManager is initialized! Returning false.", LogChannel.ItemDatabase);
            }
            return false;
        }
    }
}

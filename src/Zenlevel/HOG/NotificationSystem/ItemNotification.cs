using UnityEngine;

namespace Zenlevel.HOG.NotificationSystem
{
    /// <summary>
    /// Struct used to encapsulate a notification.
    /// Notifications are achieved by overwriting the according notification item in the inventory.
    /// The item to use is PlayerInventoryType.Notifications.
    /// </summary>
    public struct ItemNotification
    {
        /// <summary>
        /// Id is an item id in the Notifications inventory, and the notification type is stored
        /// there as that item's value.
        /// </summary>
        public int Id;
        public NotificationType NotificationType;

        public ItemNotification(int id, NotificationType notificationType)
        {
            NotificationType = notificationType;
            Id = id;
        }
    }
}

/*
 * Stores notification states as values in the player's Notifications inventory, keyed by item id.
 * SetNotifications writes the given ids in one transaction through TransactionManager and, only if
 * that succeeds, raises NotificationSignal with the written pairs. The getters read the same
 * inventory back and cast each value to NotificationType.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Chapters;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Tracking;
using Zenlevel.HOG.Transactions;

namespace Zenlevel.HOG.NotificationSystem
{
    /// <summary>
    /// Information: 
    /// Use Notifications per event/message/step to track whether they happened, and trigger animation.
    /// While Notifications could be used to Trigger one time actions a.k.a Databinding, this is not supported by quest triggers.
    /// Following Notification are supported: NotificationType.New, NotificationType.Array
    /// </summary>
    public class NotificationManager : ASingleton<NotificationManager>, IHOGInitializable
    {
        public bool SetNotification(int id, NotificationType notificationType) {
            // Wraps the id in a one-element array and returns the same success flag.
            return SetNotifications(new int[] { id }, notificationType);
        }

        public void Initialize() {
            ASingleton<ChapterNotificationRelay>.Instance.Initialize();
        }

        public bool SetNotifications(int[] ids, NotificationType notificationType) {
            Transaction transaction = new Transaction();
            transaction.Inventory = PlayerInventoryType.Notifications;

            for (int i = 0; i < ids.Length; i++) {
                // The enum's numeric value is stored as the item's quantity, and
                // OnTransactionSuccessfull reads it back the same way.
                transaction.Overwrites.Add(new TransactionElement(ids[i], (int)notificationType));
            }

            // On failure, no signal is raised and false is returned.
            bool wasSuccessful = TransactionManager.Instance.AttemptTransaction(transaction);

            if (wasSuccessful) {
                OnTransactionSuccessfull(transaction);
            }

            return wasSuccessful;
        }

        public ItemNotification GetNotification(int id) {
            return new ItemNotification(id, (NotificationType)ModelManager.Instance.Player.GetItemValue(id, PlayerInventoryType.Notifications));
        }

        public List<ItemNotification> GetNotifications<T>(ItemType itemType) where T : Item {
            List<ItemNotification> notifications = new List<ItemNotification>();

            List<T> items = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<T>(itemType);
            for (int i = 0; i < items.Count; i++) {
                long value = ModelManager.Instance.Player.GetItemValue(items[i].Id, PlayerInventoryType.Notifications);
                // A value of zero counts as no notification, so those items are left out of the
                // list.
                if (value > 0) {
                    notifications.Add(new ItemNotification(items[i].Id, (NotificationType)value));
                }
            }

            return notifications;
        }

        void OnTransactionSuccessfull(Transaction transaction) {
            List<ItemNotification> notifications = new List<ItemNotification>();

            for (int i = 0; i < transaction.Overwrites.Count; i++) {
                TransactionElement te = transaction.Overwrites[i];
                notifications.Add(new ItemNotification(te.ItemId, (NotificationType)te.Quantity));
            }

            // An empty id array gives a transaction with no overwrites; if it succeeds, no signal
            // is raised.
            if (notifications.Count > 0) {
                Signals.Get<NotificationSignal>().Dispatch(notifications);
            }
        }
    }
}

using Zenlevel.HOG.Messaging;
using System.Collections.Generic;
using Zenlevel.HOG.NotificationSystem;

namespace Zenlevel.HOG.NotificationSystem
{
    /// <summary>
    /// !IMPORTANT: Use only if it's a necessary to listen for a notification event for multiple items.
    /// For single items SetNotification() should return true whether a client has to respond appropriately or not.
    /// </summary>
    public class NotificationSignal: ASignal<List<ItemNotification>>
    {
    }
}

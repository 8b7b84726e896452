/*
 * Notification markers for unclaimed or new content, with None as zero.
 */
namespace Zenlevel.HOG.NotificationSystem
{
    public enum NotificationType
    {
        None = 0,
        Unclaimed,
        New
    }
}

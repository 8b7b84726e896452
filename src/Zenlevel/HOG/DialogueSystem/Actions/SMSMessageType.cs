/*
 * SMS message kinds; Received is pinned to 1 and the rest follow.
 */
namespace Zenlevel.HOG.DialogueSystem.Actions
{
    public enum SMSMessageType
    {
        None = 0,
        Received = 1,
        Sent,
        Notification
    }
}

/*
 * Turns quest state changes into per-quest notification types for the notification system. It
 * listens to QuestStateSetSignal from Awake until OnDestroy and writes one notification keyed by
 * the quest Id for each change it recognises.
 */
using Zenlevel.HOG;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Quests;

namespace Source.Zenlevel.HOG.Quests
{
    public class QuestNotificationRelay : ASingleton<QuestNotificationRelay>
    {
        protected override void Awake()
        {
            base.Awake();
            Signals.Get<QuestStateSetSignal>().AddListener(OnQuestStateChange);
        }

        /// <summary>
        /// State is tested as flags in precedence order Claimed, then Claimable, then Unlocked, so
        /// Claimable|Unlocked yields Unclaimed. A state with none of these bits leaves the existing
        /// notification untouched.
        /// </summary>
        private void OnQuestStateChange(Quest quest, QuestState state)
        {
            if ((state & QuestState.Claimed) == QuestState.Claimed)
            {
                NotificationManager.Instance.SetNotification(quest.Id, NotificationType.None);
            }
            else if ((state & QuestState.Claimable) == QuestState.Claimable)
            {
                NotificationManager.Instance.SetNotification(quest.Id, NotificationType.Unclaimed);
            }
            else if ((state & QuestState.Unlocked) == QuestState.Unlocked)
            {
                NotificationManager.Instance.SetNotification(quest.Id, NotificationType.New);
            }
        }

        private void OnDestroy()
        {
            Signals.Get<QuestStateSetSignal>().RemoveListener(OnQuestStateChange);
        }
    }
}

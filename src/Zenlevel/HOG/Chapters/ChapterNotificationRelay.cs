using Zenlevel.HOG.Config;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Loca;
using Source.Zenlevel.HOG.UI.Metagame;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenlevel.HOG.Chapters
{
    /// <summary>
    /// Keeps listeners for exactly one Unlock at a time, the first still-locked story beat across
    /// all chapters, and raises a notification once its costs or prerequisites change.
    /// </summary>
    public class ChapterNotificationRelay : ASingleton<ChapterNotificationRelay>
    {
        private Unlock unlock;

        /// <summary>Contains logic for chapter story & Unlock notifications</summary>
        public ChapterNotificationRelay()
        {
        }

        /// <summary>
        /// Initialize logic for chapter story & Unlock Notification
        /// </summary>
        public void Initialize()
        {
            this.CreateStoryBeatUnlockListener();
        }

        protected override void Awake()
        {
            base.Awake();

            // A new game session can change inventory, so the watched Unlock is recomputed when a
            // session ends.
            Signals.Get<GameSessionEndedSignal>().AddListener(OnGameSessionEnded);
        }

        /// <summary>
        /// Rebuilds all listeners on game session has ended
        /// </summary>
        private void OnGameSessionEnded(bool arg1)
        {
            this.CreateStoryBeatUnlockListener();
        }

        /// <summary>
        /// Creates the Unlock listener for the next beat to unlock
        /// </summary>
        public void CreateStoryBeatUnlockListener()
        {
            /* If there are any remaining Unlock listeners, make sure they are destroyed before creating any new listeners */
            if (unlock != null)
            {
                // Old listeners are removed before the field is overwritten; otherwise they stay
                // registered and can no longer be removed.
                this.DestroyStoryBeatUnlockListener();
            }

            /* Get the last Unlock to be unlocked and subscribe to relevant transaction events if valid */
            unlock = GetLastStoryBeatUnlock();

            // Null means every reachable story beat is already unlocked, so nothing is watched.
            if (unlock != null)
            {
                /* Unlockrequirement listener */
                for (int i = 0; i < unlock.Costs.Count; i++)
                {
                    TransactionManager.Instance.AddListener(unlock.Costs[i].Item, OnUnlockRequirementTransactionSuccessfull, PlayerInventoryType.Inventory);
                }
                /* Normal prerequisites listener */
                for (int i = 0; i < unlock.PreRequisites.Count; i++)
                {
                    TransactionManager.Instance.AddListener(unlock.PreRequisites[i].Item, OnUnlockRequirementTransactionSuccessfull, PlayerInventoryType.Inventory);
                }
                /* Story beat transaction listener */
                TransactionManager.Instance.AddListener(unlock.Id, OnUnlockTransactionSuccessfull, PlayerInventoryType.Inventory);
            }
        }

        public void DestroyStoryBeatUnlockListener()
        {
            /* Make sure any remaining listeners are removed */
            if (unlock != null)
            {
                /* Normal Unlock requirement listener */
                for (int i = 0; i < unlock.Costs.Count; i++)
                {
                    TransactionManager.Instance.RemoveListener(unlock.Costs[i].Item, OnUnlockRequirementTransactionSuccessfull, PlayerInventoryType.Inventory);
                }
                /* Normal prerequisites listener */
                for (int i = 0; i < unlock.PreRequisites.Count; i++)
                {
                    TransactionManager.Instance.RemoveListener(unlock.PreRequisites[i].Item, OnUnlockRequirementTransactionSuccessfull, PlayerInventoryType.Inventory);
                }
                /* Story beat transaction listener */
                TransactionManager.Instance.RemoveListener(unlock.Id, OnUnlockTransactionSuccessfull, PlayerInventoryType.Inventory);
            }
        }

        /// <summary>
        /// Event fired when any Unlock transaction has happened
        /// </summary>
        private void OnUnlockTransactionSuccessfull(int itemid, long value, TransactionStepType type)
        {
            /* If the active Unlock has just been unlocked, reset notification and re-create listener for next available Unlock*/
            if (unlock != null && unlock.Id == itemid && ModelManager.Instance.Player.HasItem(itemid, PlayerInventoryType.Inventory))
            {
                NotificationManager.Instance.SetNotification(itemid, NotificationType.None);
                // Clears the field's listeners now so the create call below does not depend on the
                // field still matching.
                this.DestroyStoryBeatUnlockListener();
            }

            /* Re-create Unlock listeners */
            this.CreateStoryBeatUnlockListener();
        }

        /// <summary>
        /// Event fired when the Unlock requirement of the next Unlock has fulfilled
        /// </summary>
        private void OnUnlockRequirementTransactionSuccessfull(int itemId, long value, TransactionStepType type)
        {
            // Spending an item can never make the Unlock newly affordable, so removals are
            // ignored.
            if (type == TransactionStepType.Remove) { return; }

            if (this.unlock != null && ((this.unlock.CanPurchase() && unlock.Costs != null && unlock.Costs.Count > 0) || (this.unlock.HasPrerequisites() && this.unlock.PreRequisites != null && this.unlock.PreRequisites.Count > 0)))
            {

                // Only the first transition from None raises the popup; later requirement changes
                // while the flag is already New stay silent.
                if (NotificationManager.Instance.GetNotification(unlock.Id).NotificationType == NotificationType.None)
                {
                    NotificationManager.Instance.SetNotification(unlock.Id, NotificationType.New);
                    this.ShowStoryNotificationPopup();
                }
            }
        }


        public void ShowStoryNotificationPopup()
        {
            // The popup only makes sense where the story map can be reached, so other scenes skip
            // it and leave the flag set.
            if(!SceneManager.GetActiveScene().name.ToLower().Equals("metagame")) { return; }

            NotificationPopupProperties notificationPopupProperties = new NotificationPopupProperties
            {
                AcceptLabelLocaId = "ui.global.continue",
                CancelLabelLocaId = "No thanks",
                MessageLocaId = Localization.HasKey(unlock.GetLocaId("notification")) ? unlock.GetLocaId("notification") : "ui.global.story.notification",
                IsPopup = true,
                DialogPriority = DialogPriority.ForceForeground,
                AcceptAction = () =>
                {
                    ASingleton<UIManager>.Instance.HideAllDialogs(false);

                    // Selects the newest unlocked chapter rather than the Unlock's chapter before
                    // navigating to the story map.
                    ChaptersConfig.SetSelectedChapter(ChaptersConfig.GetLatestUnlockedChapter());
                    Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Storymap);
                }
            };
            ASingleton<UIManager>.Instance.OpenDialog<NotificationPopupProperties>("NotificationPopupDialog", notificationPopupProperties);
        }

        /// <summary>
        /// Gets the last Unlock that is playable, returns null if there are none
        /// </summary>
        public Unlock GetLastStoryBeatUnlock()
        {
            /* Loop over all chapters until an Unlockable one is found */
            for (int i = 0; i < ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters.Count; i++)
            {
                Chapter chapter;
                if (ModelManager.Instance.ItemDatabase.TryGetItemById<Chapter>(ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters[i].ChapterId, out chapter))
                {
                    // -1 marks a chapter that needs no unlock item.
                    if (chapter.UnlockedByItemId == -1 || ModelManager.Instance.Player.HasItem(chapter.UnlockedByItemId, PlayerInventoryType.Inventory))
                    {
                        // The chapter item's value counts beats already reached, so the scan
                        // starts there; for value 3 and 5 beats, indices 3 and 4 are checked.
                        long storyBeatValue = ModelManager.Instance.Player.GetItemValue(chapter.Id, PlayerInventoryType.Inventory);
                        for (long j = storyBeatValue; j < chapter.StoryBeatCount; j++)
                        {
                            StoryBeat storyBeat = null;
                            Unlock outUnlock;
                            if (chapter.TryGetStoryBeatConfigByIndex((int)j, out storyBeat) && !storyBeat.IsUnlocked() && ModelManager.Instance.ItemDatabase.TryGetItemById<Unlock>(storyBeat.UnlockedByItemId, out outUnlock))
                            {
                                // Chapters are scanned in config order, so the first locked beat
                                // of the earliest open chapter wins.
                                return outUnlock;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void OnDestroy()
        {
            Signals.Get<GameSessionEndedSignal>().RemoveListener(OnGameSessionEnded);
            // During application quit the TransactionManager singleton may already be gone, so
            // removal is skipped then.
            if (!isQuitting)
            {
                this.DestroyStoryBeatUnlockListener();
            }
        }
    }
}

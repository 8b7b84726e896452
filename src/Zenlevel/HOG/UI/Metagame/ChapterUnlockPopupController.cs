/*
 * Dialog for unlocking a chapter. It shows a title with the chapter number and either a countdown
 * with a skip-price button or a ready or continue button. For time-blocked unlocks it subscribes
 * to the timer's tick and state events while enabled, using isListeningToTimerEvents to avoid
 * subscribing twice, and unsubscribes in OnDisable. Buy purchases when possible, then dispatches
 * OnChapterUnlocked, removes the timer and closes. Otherwise it opens the shop for the missing
 * currency or tries to skip the timer. When the timer finishes, the button is refreshed and Buy is
 * called automatically.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.Loca;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Shop;


namespace Zenlevel.HOG.UI.Metagame {
    public class ChapterUnlockPopupController : ADialogScreenController<ChapterUnlockDialogProperties> {
        [SerializeField]
        private Text chapterLabel;

        [SerializeField]
        private Text timerLabel;

        [SerializeField]
        private CommonPriceButton priceButton;

        /// <summary>
        /// Prevents double subscription, because both OnPropertiesSet and OnEnable can add the
        /// listeners.
        /// </summary>
        private bool isListeningToTimerEvents;

        private Unlock unlock {
            get { return Properties.Unlock; }
        }

        protected override void OnPropertiesSet() {
            base.OnPropertiesSet();

            // A null unlock is logged and the dialog closes at once.
            if(properties.Unlock == null) {
                Zenlevel.Logging.HogLog.LogError("Unlock passed to ChapterUnlockPopup is null!", Logging.LogChannel.Gameplay);
                Close();
                return;
            }

            // "%name%" in the localized title is replaced by the chapter number, for example "3".
            chapterLabel.text = Localization.GetLocaText("storymap.chapter.title", new[] { new KeyValuePair<string, string>("%name%", properties.ChapterNumber.ToString()) });

            //If it has time block and it should be waiting for it
            if(properties.Unlock.HasTimeBlock) {
                AddTimeListeners();
            }

            UpdateButton();
        }

        private void AddTimeListeners() {
            // Both handlers run once right away so the label is current without waiting for a
            // tick. If the timer is already done, this call unsubscribes and buys immediately.
            if(unlock != null && !isListeningToTimerEvents && unlock.Timer != null) {
                unlock.Timer.OnStateChanging += TimerOnOnStateChanging;

                unlock.Timer.OnTick += TimerOnOnTick;
                isListeningToTimerEvents = true;
                TimerOnOnTick(unlock.Timer);
                TimerOnOnStateChanging(unlock.Timer);
            }
        }

        private void RemoveTimeListeners() {
            if(unlock != null && unlock.Timer != null) {
                unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
                unlock.Timer.OnTick -= TimerOnOnTick;
                isListeningToTimerEvents = false;
            }
        }

        private void TimerOnOnStateChanging(Timer.Timer timer) {
            // Only completion matters; every other state change is ignored.
            if(!timer.IsDone) return;

            RemoveTimeListeners();
            UpdateButton();
            Buy();
        }

        private void TimerOnOnTick(Timer.Timer timer) {
            DispayTimer(timer.TimeRemaining);
        }

        private void DispayTimer(TimeSpan span) {
            // Days are not shown: a span of 1 day 2 h 5 min 9 s shows as "02 : 05 : 09".
            timerLabel.text = string.Format("{0:00} : {1:00} : {2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        public void Buy() {
            if(!properties.Unlock.CanPurchase()) {
                // The shop is opened only for unlocks without a time block that have costs. The
                // first cost's item is read as a Wallet, and its currency picks the shop tab, with
                // None for any other currency.
                if(!properties.Unlock.HasTimeBlock && properties.Unlock.Costs.Count > 0) {
                    Wallet wallet;
                    if(ModelManager.Instance.ItemDatabase.TryGetItemById(properties.Unlock.Costs[0].Item, out wallet)) {
                        var shopCategory = ShopCategory.None;
                        switch (wallet.CurrencyType) {
                            case CurrencyType.Energy:
                                shopCategory = ShopCategory.Energy;
                                break;
                            case CurrencyType.SoftCurrency:
                                shopCategory = ShopCategory.Coins;
                                break;
                            case CurrencyType.HardCurrency:
                                shopCategory = ShopCategory.Money;
                                break;
                        }

                        UIManager.Instance.OpenDialog("ShopDialog", new ShopDialogProperties(shopCategory, "story_map_chapter_unlock"));
                    }
                }
                else {
                    // With a time block or no costs, an unaffordable unlock tries to skip the
                    // timer instead.
                    SkipTimer();
                }
                return;
            }

            // A failed purchase leaves the popup open and sends no signal.
            if(!properties.Unlock.Purchase()) {
                return;
            }

            //Dispatch unlock signal to the StoryMapController & Close Popup
            Signals.Get<OnChapterUnlocked>().Dispatch(properties.Unlock);

            // remove timer, to properly unlock and not show the previous leftover time
            if(unlock.Timer != null) {
                TimerManager.Instance.RemoveTimer(properties.Unlock.Id);
            }

            Close();
        }

        private void SkipTimer() {
            // The dialog closes first; when the skip fails, navigation goes to the shop.
            Close();
            if(properties.Unlock.SkipTimer()) { }
            else {
                Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Shop);
            }
        }

        private void UpdateButton() {
            // Without a time block the button shows the cost list; with no costs it hides the cost
            // and reads "continue" instead.
            if(!properties.Unlock.HasTimeBlock) {
                timerLabel.text = Localization.GetLocaText("storymap.chapter.unlock.ready");
                priceButton.Setup(true, Localization.GetLocaText("storymap.chapter.unlock.skip"), unlock.Costs);

                if(unlock.Costs.Count == 0) {
                    priceButton.SetCostVisibility(false);
                    priceButton.SetText(Localization.GetLocaText("storymap.chapter.unlock.continue"));
                }

                return;
            }

            // While the timer runs, the button offers the unlock's own skip price; once the timer
            // is done, the button is hidden.
            if(!properties.Unlock.Timer.IsDone) {
                int cost;
                int item;
                properties.Unlock.GetSkipCost(out item, out cost);
                priceButton.Setup(true, Localization.GetLocaText("storymap.chapter.unlock.skip"), item, cost);
                priceButton.gameObject.SetActive(true);
            }
            else {
                priceButton.SetCostVisibility(false);
                priceButton.gameObject.SetActive(false);
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            // On first enable the properties may not be set yet, so the listeners are added only
            // when an unlock with a time block exists; re-enabling subscribes again.
            if(properties != null && properties.Unlock != null && properties.Unlock.HasTimeBlock) {
                AddTimeListeners();
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            Cleanup();
        }

        private void Cleanup() {
            // Listeners are removed only if they were added, matching the flag kept by
            // AddTimeListeners.
            if(isListeningToTimerEvents) {
                RemoveTimeListeners();
            }
        }
    }
}

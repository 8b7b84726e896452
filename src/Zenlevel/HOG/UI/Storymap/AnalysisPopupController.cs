/*
 * Runs the popup for a timed unlock, called an analysis. OnPropertiesSet shows the full duration
 * when the unlock has no timer, or hooks a timer that is already running. UpdateButton then shows
 * one of three states: start, skip with a price, or complete. SetupTimer subscribes the tick and
 * state handlers and runs each once. When the timer finishes, the handlers unsubscribe and either
 * buy a chapter unlock at once or show the complete button. Skipping plays a currency animation
 * and then skips and closes. Buying purchases the unlock, announces it and removes its timer.
 * Close unsubscribes and invokes UnlockBoughtOrSkipped only after a buy or a skip.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.Timer;
using System;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Storymap
{
    [Serializable]
    public class UnlockDialogProperties : DialogProperties
    {
        public readonly Unlock Unlock;
        /// <summary>
        /// Invoked by Close only when the popup ended in a buy or a skip.
        /// </summary>
        public Action UnlockBoughtOrSkipped;

        public UnlockDialogProperties(Unlock unlock, Action unlockBoughtOrSkipped = null) : base(false)
        {
            Unlock = unlock;
            UnlockBoughtOrSkipped = unlockBoughtOrSkipped;
        }
    }

    public class AnalysisPopupController : ADialogScreenController<UnlockDialogProperties>
    {
        [SerializeField] private Image thumbnail;
        [SerializeField] private Text title;
        [SerializeField] private Text description;
        [SerializeField] private Text countDown;
        [SerializeField] private Button startButton;
        [SerializeField] private Text startButtonText;
        [SerializeField] private CommonPriceButton priceButton;
        [SerializeField] private Image priceButtonIcon;

        /// <summary>
        /// Keeps OnPropertiesSet from subscribing a second time and tells OnBuyButtonClicked
        /// whether to skip or to buy.
        /// </summary>
        private bool hasTimerRunning;
        /// <summary>
        /// if we don't do this the unlock callback gets called after closing the panel even if we skip or buy
        /// </summary>
        private bool hasBoughtOrSkipped;

        protected override void OnPropertiesSet()
        {
            if (properties.Unlock.Timer == null)
            {
                // With no timer yet, the label shows the whole duration; for example, 3725 s shows
                // "01 : 02 : 05".
                DispayTimer(TimeSpan.FromSeconds(properties.Unlock.TimerDurationInSec));
            }
            else if (!hasTimerRunning)
            {
                SetupTimer();
            }

            title.text = Localization.GetLocaText("analysis.unlock.title");
            description.text = Localization.GetLocaText(properties.Unlock.GetLocaId());
            SpriteProviderUtils.LoadSprite(thumbnail, properties.Unlock.GetSpriteName());

            Item item;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(CurrencyType.HardCurrency.GetItemId(), out item))
            {
                SpriteProviderUtils.LoadSprite(priceButtonIcon, item.GetSpriteName("icon"));
            }

            // Reset on every property set, so a reused popup does not fire the callback because of
            // an earlier buy.
            hasBoughtOrSkipped = false;
            UpdateButton();
        }

        private void UpdateButton()
        {
            if (properties.Unlock.Timer == null)
            {
                //buy
                startButtonText.text = Localization.GetLocaText("analysis.unlock.start.analysis");
                startButton.gameObject.SetActive(true);
                priceButton.gameObject.SetActive(false);
            }
            else if (!properties.Unlock.Timer.IsDone)
            {
                //skip
                int skipItemId;
                int skipPrice;
                // The skip item and price come back through out parameters and feed the price
                // button.
                properties.Unlock.GetSkipCost(out skipItemId, out skipPrice);

                priceButton.Setup(true, Localization.GetLocaText("analysis.unlock.skip"), skipItemId, skipPrice);
                startButton.gameObject.SetActive(false);
                priceButton.gameObject.SetActive(true);
            }
            else
            {
                //ok
                priceButton.SetText(Localization.GetLocaText("analysis.unlock.complete.analysis"));
                priceButton.SetCostVisibility(false);
                startButton.gameObject.SetActive(false);
                priceButton.gameObject.SetActive(true);

                // In the finished state the description is blanked and the countdown shows the
                // finished text instead of a time.
                description.text = string.Empty;
                countDown.text = Localization.GetLocaText("analysis.unlock.finished");
            }
        }

        private void SetupTimer()
        {
            properties.Unlock.Timer.OnStateChanging += TimerOnOnStateChanging;
            properties.Unlock.Timer.OnTick += TimerOnOnTick;

            hasTimerRunning = true;
            // Running both handlers at once fills the countdown right away and catches a timer
            // that is already done.
            TimerOnOnTick(properties.Unlock.Timer);
            TimerOnOnStateChanging(properties.Unlock.Timer);
        }

        private void TimerOnOnStateChanging(Timer.Timer timer)
        {
            // State changes that do not finish the timer are ignored.
            if (!timer.IsDone)
                return;

            properties.Unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
            properties.Unlock.Timer.OnTick -= TimerOnOnTick;
            hasTimerRunning = false;
            // Chapter timers buy automatically when they finish; other types switch to the
            // complete button.
            if (properties.Unlock.UnlockTimerType == UnlockTimerType.Chapter)
            {
                Buy();
            }
            else
            {
                UpdateButton();
            }
        }

        private void DispayTimer(TimeSpan span)
        {
            countDown.text = string.Format("{0:00} : {1:00} : {2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        private void TimerOnOnTick(Timer.Timer timer)
        {
            // The countdown updates even after the timer stops running, while the skip price below
            // refreshes only while it runs.
            DispayTimer(timer.TimeRemaining);

            if (!hasTimerRunning)
                return;

            int skipItemId;
            int skipPrice;
            properties.Unlock.GetSkipCost(out skipItemId, out skipPrice);
            // The skip cost is recomputed on every tick and pushed to the price button.
            priceButton.SetCost(skipPrice);
        }

        public void SkipTimer()
        {
            // When the player cannot skip, the popup sends them to the shop instead.
            if (!properties.Unlock.CanSkipTimer())
            {
                Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Shop);
                return;
            }

            // Input is blocked for the currency animation and unblocked in its completion
            // callback.
            Signals.Get<BlockSignal>().Dispatch(false);
            AnimateCurrency();
        }

        private void AnimateCurrency()
        {
            //unsubscribe timer here, otherwise we later try to open another unlock dialog in TimerOnOnStateChanging when we skip the timer
            properties.Unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
            properties.Unlock.Timer.OnTick -= TimerOnOnTick;

            FlyingElementVO currencyVO = new FlyingElementVO();
            currencyVO.PingWhenFinished = true;
            int skipItemId;
            int skipPrice;
            properties.Unlock.GetSkipCost(out skipItemId, out skipPrice);
            currencyVO.AmountDelta = skipPrice;
            currencyVO.Destination = priceButton.GetComponent<RectTransform>();
            currencyVO.ElementFinishedAnimating += delegate(FlyingElementVO vo)
            {
                Signals.Get<UnblockSignal>().Dispatch();
                properties.Unlock.SkipTimer();
                // The flag is set before Close so that Close invokes UnlockBoughtOrSkipped.
                hasBoughtOrSkipped = true;
                Close();
            };
            currencyVO.Currency = CurrencyType.HardCurrency;

            Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(currencyVO);
        }

        public void OnBuyButtonClicked()
        {
            if (hasTimerRunning)
                SkipTimer();
            else
                Buy();
        }

        private void Buy()
        {
            // Purchase can still return false after this check, and in that case the popup stays
            // open.
            if (!properties.Unlock.CanPurchase())
                return;

            if (properties.Unlock.Purchase())
            {
                Signals.Get<OnStorybeatUnlocked>().Dispatch(properties.Unlock);
                // The unlock's timer is removed by its Id once the purchase succeeds.
                TimerManager.Instance.RemoveTimer(properties.Unlock.Id);
                hasBoughtOrSkipped = true;
                Close();
            }
        }

        public override void Close()
        {
            if (properties.Unlock.Timer != null)
            {
                // Removing a handler that is not subscribed does nothing, so Close after
                // AnimateCurrency has already unsubscribed adds no error.
                properties.Unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
                properties.Unlock.Timer.OnTick -= TimerOnOnTick;
                hasTimerRunning = false;
            }
            
            base.Close();

            // The callback runs after base.Close, once the dialog has begun closing.
            if (hasBoughtOrSkipped && properties.UnlockBoughtOrSkipped != null)
            {
                properties.UnlockBoughtOrSkipped();
            }
        }

        public void OnStartButtonClicked()
        {
            HOGAudioManager.Instance.PlayEvent("event:/ui/ui_timer_start");
            TimerManager.Instance.StartTimer(properties.Unlock);
            // SetupTimer reads Unlock.Timer, so StartTimer must have left it non-null for this
            // order to work; UpdateButton then shows the skip state.
            SetupTimer();
            UpdateButton();
        }
    }
}

using System;
using UnityEngine.Advertisements;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.Ads
{
    /// <summary>
    /// Shows rewarded ads for features. Each ad needs one of the feature's ad tokens, and the
    /// reward is granted only for an ad watched to its end.
    /// </summary>
    public class AdManager : ASingleton<AdManager>
    {
        #region Properties
        public AdConfig AdConfig => ConfigManager.Instance.AdConfig;
        public int AdTokenItem => AdConfig.AdTokenItem;
        public int AdTokenTimerItem => AdConfig.AdTokenTimerItem;
        public int AdTokenCap => AdConfig.AdTokenCap;
        #endregion

        #region Interface
        /// <summary>
        /// True when the player holds the token the feature spends and its placement has an ad.
        /// </summary>
        public bool AdReadyToBeDisplayed(AdFeature feature)
        {
            return AdReadyToBeDisplayed(feature, GetAdTokenId(feature));
        }

        /// <summary>
        /// Same, with the token named by the caller; -1 needs no token.
        /// </summary>
        public bool AdReadyToBeDisplayed(AdFeature feature, int adTokenId)
        {
            return GetDisplayStatus(feature, adTokenId) == AdDisplayStatus.None;
        }

        /// <summary>
        /// Finds the timed reward pack that refills the token.
        /// </summary>
        public bool TryGetAdTimerFromAdToken(int adTokenId, out int timerId)
        {
            int[] ids = ConfigManager.Instance.TimedRewards.IdsList;
            for (var i = 0; i < ids.Length; i++)
            {
                Item item;
                var pack = ModelManager.Instance.ItemDatabase.TryGetItemById(ids[i], out item) ? item as TimedItemPack : null;
                for (var j = 0; pack != null && j < pack.PackageContents.Count; j++)
                {
                    if (pack.PackageContents[j].Item == adTokenId)
                    {
                        timerId = pack.Id;
                        return true;
                    }
                }
            }
            timerId = -1;
            return false;
        }

        /// <summary>
        /// A finished ad spends one timer discount token and takes the configured seconds off the
        /// unlock's timer.
        /// </summary>
        public void ShowAdToDiscountTimer(Unlock unlock)
        {
            int adTokenId = GetAdTokenId(AdFeature.TimerDiscount);
            ShowAd(AdFeature.TimerDiscount, adTokenId, () =>
            {
                var transaction = new Transaction();
                transaction.Debits.Add(new TransactionElement(adTokenId, 1));
                if (TransactionManager.Instance.AttemptTransaction(transaction))
                {
                    TimerManager.Instance.ReduceTimer(unlock.Id, AdConfig.TimerDiscountInSec);
                }
            });
        }

        /// <summary>
        /// A finished ad buys the card's pack; the pack's transaction spends its token.
        /// </summary>
        public void PurchaseViaAd(ShopItemRendererComponent renderer)
        {
            ShowAd(AdFeature.Storefront, renderer.CurrentShopItemPack.TokenToDeduce, () =>
            {
                // The card may be gone by the time the ad ends.
                if (renderer != null)
                {
                    renderer.AnimatePurchase();
                }
            });
        }
        #endregion

        #region Private methods
        private int GetAdTokenId(AdFeature feature)
        {
            AdRestrictionConfigEntry configEntry;
            if (!AdConfig.TryGetConfigByFeature(feature, out configEntry))
            {
                return -1;
            }
            return ModelManager.Instance.Player.IsPayUser ? configEntry.PayingUserItemId : configEntry.NonPayingUserItemId;
        }

        /// <summary>
        /// None when an ad can be shown, otherwise why not.
        /// </summary>
        private AdDisplayStatus GetDisplayStatus(AdFeature feature, int adTokenId)
        {
            if (adTokenId != -1 && !ModelManager.Instance.Player.HasAmount(adTokenId, 1, PlayerInventoryType.Inventory))
            {
                return AdDisplayStatus.NoMoreAds;
            }
            string placementId = feature.GetPlacementId();
            if (string.IsNullOrEmpty(placementId) || !Advertisement.IsReady(placementId))
            {
                return AdDisplayStatus.FailedToLoadNoFill;
            }
            return AdDisplayStatus.None;
        }

        private void ShowAd(AdFeature feature, int adTokenId, Action onRewarded)
        {
            AdDisplayStatus status = GetDisplayStatus(feature, adTokenId);
            if (status != AdDisplayStatus.None)
            {
                Signals.Get<AdWatchedSignal>().Dispatch(status);
                return;
            }

            var options = new ShowOptions();
            options.resultCallback = result =>
            {
                AdDisplayStatus watched = result == ShowResult.Finished ? AdDisplayStatus.Rewarded
                    : result == ShowResult.Skipped ? AdDisplayStatus.Closed : AdDisplayStatus.FailedToLoadNoFill;
                if (watched == AdDisplayStatus.Rewarded)
                {
                    onRewarded();
                }
                Signals.Get<AdWatchedSignal>().Dispatch(watched);
            };
            Advertisement.Show(feature.GetPlacementId(), options);
        }
        #endregion
    }
}

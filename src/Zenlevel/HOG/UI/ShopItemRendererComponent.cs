/*
 * Renders one shop pack and runs its purchase flow when the button is pressed. It shows the pack's
 * icon, title, price button, optional info text, a row of per-content effect icons, and the
 * video-ad button with its unavailable overlay. SetData fills everything, and it hides the entry
 * for debug packs in non-debug builds or for store products it cannot price. A currency purchase
 * plays two animations, currency flying to the button and then each content item flying out; only
 * after the first content item lands is the purchase handed to ShopManager. Store purchases go to
 * ShopManager directly, and video packs go through AdManager.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Messaging;
using System;
using Zenlevel.HOG.Profile;

namespace Zenlevel.HOG.UI
{
    public class ShopItemRendererComponent : MonoBehaviour
    {
        #region InEditorProperties

        [SerializeField]
        private ShopItemEffectRenderer shopItemEffectRendererPrefab;
        [SerializeField]
        private RectTransform effectsContainer;
        [SerializeField]
        private RectTransform optionalTitleContainer;
        [SerializeField]
        private Text optionalTitleText;
        [SerializeField]
        private Image itemImage;
        [SerializeField]
        private RectTransform optionalInfoContainer;
        [SerializeField]
        private Text optionalInfoText;
        [SerializeField]
        private IconButton iconButton;
        [SerializeField]
        private Material lockedMaterial;
        [SerializeField]
        private GameObject buyButton;
        [SerializeField]
        private GameObject videoAdButton;
        [SerializeField]
        private VideoAdTimerComponent noVideoAdOverlay;
        [SerializeField]
        private GameObject lockedIcon;

        #endregion InEditorProperties

        /// <summary>
        /// Material of the item image as first loaded; SetData restores it after a locked pack has
        /// swapped in lockedMaterial.
        /// </summary>
        private Material originalMaterial;
        private ProductMetadata productMetadata;
        private ShopItemPack currentShopItemPack;
        /// <summary>
        /// Effect renderers are pooled by content index and reused across SetData calls rather than
        /// destroyed.
        /// </summary>
        private List<ShopItemEffectRenderer> shopItemEffectRenderers = new List<ShopItemEffectRenderer>();

        public ShopItemPack CurrentShopItemPack
        {
            get { return currentShopItemPack; }
        }

        private void Start()
        {
            originalMaterial = itemImage.material;
        }

        public void SetData(ShopItemPack shopItemPack)
        {
            if (shopItemPack.IsDebugPack && !Debug.isDebugBuild)
            {
                // no debug items in the store when app is not built with debug flags
                gameObject.SetActive(false);
                return;
            }
            currentShopItemPack = shopItemPack;
            //------- buttons & item image -------
            buyButton.SetActive(!shopItemPack.IsVideoAdPack);
            videoAdButton.SetActive(shopItemPack.IsVideoAdPack);
            CheckVideoAdBlocker(shopItemPack);
            
            SpriteProviderUtils.LoadSprite(itemImage, shopItemPack.GetSpriteName("icon"));
            // This is the default price label; for store products it is replaced below with the
            // store's localized price.
            iconButton.Label.text = shopItemPack.Price.ToString();
            gameObject.SetActive(true);
            
            // A store product is hidden when the IAP manager is not ready or has no metadata for
            // its product id, since its price and title come from that metadata.
            if (shopItemPack.IsIAP)
            {
                if (!HogIAPManager.Instance.Initialized)
                {
                    gameObject.SetActive(false);
                    return;
                }

                productMetadata = HogIAPManager.Instance.FetchProductMetadata(shopItemPack.AppStoreProductId);
                if (productMetadata == null)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }

            //------- optional info --------
            if (!string.IsNullOrEmpty(shopItemPack.OptionalTextLocaId))
            {
                optionalInfoContainer.gameObject.SetActive(true);
                optionalInfoText.text = Localization.GetLocaText(shopItemPack.OptionalTextLocaId);
            }
            else
            {
                optionalInfoContainer.gameObject.SetActive(false);
            }

            var spriteName = string.Empty;
            if (shopItemPack.IsIAP)
            {
                // Store prices need no currency icon.
                iconButton.Icon.gameObject.SetActive(false);
                iconButton.Label.text = productMetadata.localizedPriceString;
                optionalTitleText.text = productMetadata.localizedTitle;
            }
            else
            {
                // Video-ad packs cost no currency, so their currency icon is not loaded here.
                if (!shopItemPack.IsVideoAdPack)
                {
                    var item = shopItemPack.Currency.GetItem();
                    spriteName = item.GetSpriteName("icon");
                    SpriteProviderUtils.LoadSprite(iconButton.Icon, spriteName);
                    iconButton.Icon.gameObject.SetActive(true);
                }
                optionalTitleText.text = Localization.GetLocaText(Utils.GetLocaId(shopItemPack));
            }

            // Listeners are cleared first because SetData runs again on updates; without this,
            // each call would add another purchase handler.
            iconButton.onClick.RemoveAllListeners();
            iconButton.onClick.AddListener(() => {
                HandlePurchaseAttempt(shopItemPack);
            });
            // Locked state is reset before the loop, so a pack that has become unlocked since the
            // last SetData shows as available again.
            itemImage.material = originalMaterial;
            iconButton.interactable = true;
            lockedIcon.SetActive(false);

            //------- effects of the shop item pack -------
            for (var i = 0; i < shopItemPack.PackageContents.Count; i++)
            {
                var content = shopItemPack.PackageContents[i];
                Item contentItem;
                // Contents whose item id is not in the database are skipped entirely.
                if (!ModelManager.Instance.ItemDatabase.TryGetItemById(content.Item, out contentItem))
                {
                    continue;
                }

                // Any single locked content item greys out the image and disables both purchase
                // routes for the whole pack.
                if (contentItem is IUnlockable && !((IUnlockable)contentItem).IsUnlocked())
                {
                    itemImage.material = lockedMaterial;
                    iconButton.interactable = false;
                    videoAdButton.SetActive(false);
                    lockedIcon.SetActive(true);
                }

                // Create ui icon for item effect
                ShopItemEffectRenderer effectRenderer;
                if (shopItemEffectRenderers.Count <= i)
                {
                    effectRenderer = Instantiate(shopItemEffectRendererPrefab);
                    effectRenderer.name = "itemEffect_" + contentItem.ItemName;
                    // SetParent keeps the world transform by default, so the local scale is reset
                    // to one after reparenting into the container.
                    effectRenderer.transform.SetParent(effectsContainer);
                    effectRenderer.transform.localScale = Vector3.one;
                    shopItemEffectRenderers.Add(effectRenderer);
                }
                else
                {
                    effectRenderer = shopItemEffectRenderers[i];
                }

                spriteName = contentItem.GetSpriteName("icon");
                SpriteProviderUtils.LoadSprite(effectRenderer.Icon, spriteName);
                effectRenderer.Label.text = content.Value.ToString();
            }
        }

        /// <summary>
        /// Checks whether the pack's first content item (PackageContents[0], so the pack needs at
        /// least one entry) has reached its cap, then shows or hides the video overlay. Only Hint
        /// and Wallet items are checked; other items leave the flag false. The overlay is visible
        /// only for a video pack whose ad is not ready. A reached cap alone counts as not ready, so
        /// a capped video pack always shows its overlay with the cap text set by Setup.
        /// </summary>
        private void CheckVideoAdBlocker(ShopItemPack shopItemPack)
        {
            var hasReachedCap = false;
            Item itemInPack;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(shopItemPack.PackageContents[0].Item, out itemInPack))
            {
                var hint = itemInPack as Hint;
                if (hint != null)
                {
                    hasReachedCap = ModelManager.Instance.Player.HasAmount(hint.Id, hint.Cap, PlayerInventoryType.Inventory);
                }
                else if (itemInPack is Wallet)
                {
                    // A Wallet is capped at the max timer energy; other items have no cap.
                    var wallet = itemInPack as Wallet;
                    hasReachedCap = (ModelManager.Instance.Player.HasAmount(wallet.Id, EnergyManager.Instance.GetMaxEnergyForTimer(), PlayerInventoryType.Inventory));
                }
            }

            if (shopItemPack.IsVideoAdPack)
            {
                noVideoAdOverlay.Setup(shopItemPack.TokenToDeduce, hasReachedCap);
            }
            var adIsReady = !hasReachedCap && AdManager.Instance.AdReadyToBeDisplayed(AdFeature.Storefront, shopItemPack.TokenToDeduce);
            noVideoAdOverlay.gameObject.SetActive(shopItemPack.IsVideoAdPack && !adIsReady);
        }

        /// <summary>
        /// Public entry for the video-ad button; it routes the pack last given to SetData through
        /// the same purchase logic.
        /// </summary>
        public void HandleVideoAdPurchaseAttempt()
        {
            HandlePurchaseAttempt(currentShopItemPack);
        }

        void HandlePurchaseAttempt(ShopItemPack shopItemPack)
        {
            if (shopItemPack.IsIAP)
            {
                ShopManager.Instance.AttemptPurchase(shopItemPack, HandleShopAttemptFinished);
            }
            else
            {
                if (shopItemPack.IsVideoAdPack)
                {
                    AttemptVideoAd();
                    return;
                }
                // Example: a pack priced 50 in SoftCurrency while 30 is held falls to the else
                // branch and switches the dialog to the Coins tab. Currencies with no mapping
                // leave the category None, and nothing happens.
                if (ModelManager.Instance.Player.GetCurrency(shopItemPack.Currency) >= shopItemPack.Price)
                {
                    AnimatePurchase(shopItemPack);
                }
                else
                {
                    var shopCategory = ShopCategory.None;
                    switch (shopItemPack.Currency)
                    {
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
                    if (shopCategory != ShopCategory.None)
                    {
                        Signals.Get<SelectShopCategorySignal>().Dispatch(shopCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the currency-consume animation toward the price button's icon and runs
        /// AnimatePurchaseResult when it finishes. The button stays non-interactive until then, so
        /// it cannot be pressed again mid-animation. A BlockSignal is dispatched here, and the
        /// matching UnblockSignal is sent only in HandleShopAttemptFinished.
        /// </summary>
        public void AnimatePurchase(ShopItemPack shopItemPack = null)
        {
            if (shopItemPack == null)
            {
                shopItemPack = currentShopItemPack;
            }
            Signals.Get<BlockSignal>().Dispatch(false);
            var flyingElementVO = new FlyingElementVO();
            flyingElementVO.Destination = iconButton.Icon.transform as RectTransform;
            iconButton.interactable = false;
            flyingElementVO.Currency = shopItemPack.Currency;
            flyingElementVO.PingWhenFinished = true;
            flyingElementVO.ElementFinishedAnimating = AnimatePurchaseResult;
            flyingElementVO.AmountDelta = shopItemPack.Price;
            Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(flyingElementVO);
        }

        /// <summary>
        /// Sends one flying element per pack content from the item image toward the destination
        /// registered as shop_container_ plus the item name. If none is registered, it falls back
        /// to the consume animation's destination and then to this object. It works on
        /// currentShopItemPack, not on the pack passed to AnimatePurchase.
        /// </summary>
        public void AnimatePurchaseResult(FlyingElementVO vo)
        {
            iconButton.interactable = true;
            for (int i = 0; i < currentShopItemPack.PackageContents.Count; i++)
            {
                // create fly effect
                FlyingElementVO flyingVO = new FlyingElementVO();
                ModelManager.Instance.ItemDatabase.TryGetItemById(currentShopItemPack.PackageContents[i].Item, out flyingVO.Item);

                flyingVO.Origin = itemImage.transform as RectTransform;
                if (!ModelManager.Instance.UIElementRegistry.TryGetRectTransform("shop_container_" + flyingVO.Item.ItemName, out flyingVO.Destination))
                {
                    if (vo.Destination != null)
                    {
                        flyingVO.Destination = vo.Destination;
                    }
                    else
                    {
                        flyingVO.Destination = transform as RectTransform;
                    }
                }
                flyingVO.AmountDelta = currentShopItemPack.PackageContents[i].Value;
                flyingVO.Splash = true;
                flyingVO.PingWhenFinished = true;

                // The purchase is attached to the first content's animation, so ShopManager is
                // called once per pack after that element lands, however many contents the pack
                // has.
                if (i == 0) // only execute the callback once
                {
                    flyingVO.ElementFinishedAnimating = (FlyingElementVO vo2) => { ShopManager.Instance.AttemptPurchase(currentShopItemPack, HandleShopAttemptFinished); };
                }

                Signals.Get<AnimateFlyingElementSignal>().Dispatch(flyingVO);
            }
        }

        public void UpdateItem(ShopItemPack shopItemPack)
        {
            if (gameObject != null)
            {
                SetData(shopItemPack);
            }
        }

        void HandleShopAttemptFinished(ShopPurchaseAttemptVO shopPurchaseAttemptVo)
        {
            // Callback for every ShopManager purchase attempt made here, store or currency; it
            // releases the UI block whatever the attempt's outcome.
            Signals.Get<UnblockSignal>().Dispatch();
        }

        void AttemptVideoAd()
        {
            // Hands this renderer to AdManager, which carries out the ad-based purchase from here.
            AdManager.Instance.PurchaseViaAd(this);
        }
    }
}

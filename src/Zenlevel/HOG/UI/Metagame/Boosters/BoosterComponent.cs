/*
 * Renders one booster tile in the booster dialog and handles buying it. Setup fills in the name,
 * thumbnail and owned count. It then picks one of three states: locked; owned, which forces the
 * tile to selected; or purchasable, which shows the first cost and records whether the player can
 * afford it. Buy relies on that recorded flag. An affordable purchase runs the transaction, plays
 * the cost animation, flies the booster back to the thumbnail and re-runs Setup as selected.
 * Otherwise Buy sends the player to the shop. BoosterActive and Booster expose the tile to the
 * dialog that starts the session.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame.Boosters
{
    public class BoosterComponent : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnail;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Image highlight;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text boosterName;
        [SerializeField]
        private Text boosterAmount;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Sprite boosterIcon;
        [SerializeField]
        private GameObject lockedOverlay;
        [SerializeField]
        private Text buyButtonLabel;
        [SerializeField]
        private Text buyButtonPrice;
        [SerializeField]
        private Color canBePurchasedColor;
        [SerializeField]
        private Color notEnoughMoneyColor;

        private Booster booster;
        /// <summary>
        /// Set only in the purchasable branch of Setup, when the first cost item is found, and read
        /// by Buy.
        /// </summary>
        private bool canBuy;
        /// <summary>
        /// Selection state of the tile. The dialog spends one unit of each active booster when a
        /// session starts.
        /// </summary>
        private bool boosterActive;

        public bool BoosterActive
        {
            get { return boosterActive; }
        }

        public Booster Booster
        {
            get
            {
                return booster;
            }
        }

        /// <summary>
        /// Called again on the same tile by the dialog on each open and by Buy after a purchase, so
        /// it overwrites the visuals from the previous call.
        /// </summary>
        public void Setup(Booster booster, bool isSelected)
        {
            this.booster = booster;
            SpriteProviderUtils.LoadSprite(thumbnail, Utils.GetSpriteName(booster));
            boosterName.text = Localization.GetLocaText(Utils.GetLocaId(booster));
            bool isLocked = !booster.IsUnlocked();
            lockedOverlay.gameObject.SetActive(isLocked);
            buyButton.gameObject.SetActive(!isLocked);
            button.enabled = !isLocked;
            boosterActive = isSelected;
            background.gameObject.SetActive(!boosterActive);
            highlight.gameObject.SetActive(boosterActive);
            Item b = null;
            // The count text is updated only when the player has the item; otherwise it keeps its
            // previous text.
            if (ASingleton<ModelManager>.Instance.Player.TryGetItem(booster.Id, out b))
            {
                boosterAmount.text = b.Quantity.ToString();
            }

            // Locked tiles stop here, with the overlay shown, the buy button hidden and the tile
            // button disabled.
            if (isLocked)
            {
                return;
            }

            // Owning the booster overrides the isSelected argument, because SetBoosterAsSelected
            // forces boosterActive to true.
            if (ASingleton<ModelManager>.Instance.Player.HasItem(booster.Id, PlayerInventoryType.Inventory))
            {
                buyButton.gameObject.SetActive(false);
                button.enabled = true;
                buyButton.GetComponent<Button>().image.enabled = false;
                icon.sprite = boosterIcon;
                buyButtonPrice.color = Color.white;
                // The price label is reused for the owned quantity. The "00" format pads to two
                // digits, so 3 shows as 03 and 12 as 12.
                buyButtonPrice.text = ASingleton<ModelManager>.Instance.Player.GetItemValue(booster.Id, PlayerInventoryType.Inventory).ToString("00");
                thumbnail.color = Color.white;
                SetBoosterAsSelected();
            }
            else
            {
                button.enabled = false;
                buyButton.gameObject.SetActive(true);
                buyButton.GetComponent<Button>().image.enabled = true;
                // An alpha of 0 hides the thumbnail while the booster is not owned.
                thumbnail.color = new Color(1, 1, 1, 0);
                Item costItem;

                // Only the first cost entry is shown and checked. With no costs or an unknown cost
                // item, the icon, price text and canBuy keep their previous values.
                if (booster.Costs.Count > 0 && ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(booster.Costs[0].Item, out costItem))
                {
                    SpriteProviderUtils.LoadSprite(icon, Utils.GetSpriteName(costItem));
                    buyButtonPrice.text =  booster.Costs[0].Value.ToString("00");
                    if (!ASingleton<ModelManager>.Instance.Player.HasAmount(costItem.Id, booster.Costs[0].Value, PlayerInventoryType.Inventory))
                    {
                        canBuy = false;
                    }
                    else
                    {
                        canBuy = true;
                    }
                }
            }

            // Reapplied after the branches because the owned branch may have switched
            // boosterActive to true.
            background.gameObject.SetActive(!boosterActive);
            highlight.gameObject.SetActive(boosterActive);
        }

        private void SetBoosterAsSelected()
        {
            boosterActive = true;
            background.gameObject.SetActive(!boosterActive);
            highlight.gameObject.SetActive(boosterActive);
        }

        public void Toggle()
        {
        }

        /// <summary>
        /// canBuy reflects the balance at the last Setup. When it is false, the player is sent to
        /// the shop and no transaction is tried.
        /// </summary>
        public void Buy()
        {
            if (canBuy)
            {
                if (ASingleton<TransactionManager>.Instance.AttemptTransaction(booster.GetTransaction()))
                {
                    FlyingElementVO vo = new FlyingElementVO();
                    // The first animation moves the spent cost into the price icon. When it
                    // finishes, a second animation flies one booster from the buy button to the
                    // thumbnail.
                    vo.Destination = icon.transform as RectTransform;
                    buyButton.interactable = false;
                    vo.PingWhenFinished = true;
                    vo.ElementFinishedAnimating = (FlyingElementVO consumedVo)  =>
                    {
                        FlyingElementVO voBack = new FlyingElementVO();
                        voBack.Item = booster;
                        voBack.Origin = buyButton.transform as RectTransform;
                        voBack.Destination = thumbnail.rectTransform;
                        voBack.AmountDelta = 1;
                        voBack.PingWhenFinished = true;
                        voBack.ElementFinishedAnimating = (FlyingElementVO vo2)  =>
                        {
                            // Re-running Setup as selected shows the new owned count and switches
                            // the tile into its owned state.
                            Setup(booster, true);
                        };
                        Signals.Get<AnimateFlyingElementSignal>().Dispatch(voBack);
                    };
                    vo.AmountDelta = booster.Costs[0].Value;
                    Item costItem = null;
                    if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(booster.Costs[0].Item, out costItem))
                    {
                        // Wallet costs use the currency-consume animation, keyed by currency type;
                        // other cost items use the generic flying element with the item itself. If
                        // the lookup fails, no animation is dispatched, so neither the follow-up
                        // animation nor Setup runs.
                        if (costItem is Wallet)
                        {
                            vo.Currency = (costItem as Wallet).CurrencyType;
                            Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(vo);
                        }
                        else
                        {
                            vo.Item = costItem;
                            Signals.Get<AnimateFlyingElementSignal>().Dispatch(vo);
                        }
                    }
                }
            }
            else
            {
                Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Shop);
            }
        }
    }
}

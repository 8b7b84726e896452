/*
 * Energy dialog that lists every currency pack found in the shop category named by its properties,
 * leaving out video-ad packs. Each row shows the owned count, the pack quantity and a use button
 * that is enabled only when the count is above zero. It also shows a countdown that is recomputed
 * on every tick of the timed item pack's timer. Setting properties pauses TimerManager, builds and
 * fills the rows and subscribes to the timer, and Close unsubscribes from it. Using a pack
 * dispatches a flying-currency animation from its row, and only when that finishes is the pack
 * consumed and the dialog closed.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI.Metagame;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Energy
{
    public class NoEnergyPopupController : ADialogScreenController<NoEnergyPopupProperties>
    {
        [SerializeField]
        private Text countdownText;
        [SerializeField]
        private RectTransform inventoryContainer;
        [SerializeField]
        private ShopInventoryItemRendererComponent energyItemComponent;
        /// <summary>
        /// Id of the TimedItemPack that supplies both the timer looked up in TimerManager and the
        /// per-unit duration used in the countdown.
        /// </summary>
        [SerializeField, ForeignKey(typeof(TimedItemPack))]
        private int timedItemPackId;

        /// <summary>
        /// Rows in the order the inventory set was enumerated. UpdateShopCategoryInventoryItems
        /// reads them by that same position, so there must be at least as many rows as items.
        /// </summary>
        private List<ShopInventoryItemRendererComponent> shopInventoryItemRenderers =
            new List<ShopInventoryItemRendererComponent>();

        /// <summary>
        /// Links each pack to its row, so the use-button handler can reach the row's button and
        /// image. Entries are added only when a row is created.
        /// </summary>
        private Dictionary<Item, ShopInventoryItemRendererComponent> itemToRenderer = new Dictionary<Item, ShopInventoryItemRendererComponent>();

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            ASingleton<TimerManager>.Instance.Pause();

            HashSet<CurrencyPack> inventoryItems = GetCurrentCategoryInventory(properties.ShopCategory);
            // Setup has to run before Update, because Update reads rows by index and expects them
            // to exist.
            SetupShopCategoryInventoryItems(inventoryItems);
            UpdateShopCategoryInventoryItems(inventoryItems);

            Zenlevel.HOG.Timer.Timer timer = ASingleton<TimerManager>.Instance.GetTimer(timedItemPackId);
            // The matching unsubscribe happens in Close.
            timer.OnTick += HandleOnTick;
        }

		public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<TransactionSuccesfulSignal>().AddListener(HandleTransactionSuccesful);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

			Signals.Get<TransactionSuccesfulSignal>().RemoveListener(HandleTransactionSuccesful);
		}

        /// <summary>
        /// The popup listens while hidden too, so rows not made yet are made before the counts and
        /// button states are refreshed.
        /// </summary>
        private void HandleTransactionSuccesful(Transaction transaction)
        {
            HashSet<CurrencyPack> inventoryItems = GetCurrentCategoryInventory(properties.ShopCategory);
            SetupShopCategoryInventoryItems(inventoryItems);
            UpdateShopCategoryInventoryItems(inventoryItems);
        }

        private void HandleOnTick(Zenlevel.HOG.Timer.Timer timer)
        {
            TimedItemPack timedItemPack;

            // If the pack cannot be found, the countdown text is left as it was.
            if (!ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(timedItemPackId, out timedItemPack))
                return;

            int timerDurationInSeconds = timedItemPack.TimerDurationInSec;
            int maxEnergyForTimer = ASingleton<EnergyManager>.Instance.GetMaxEnergyForTimer();
            long currentEnergy = ASingleton<ModelManager>.Instance.Player.GetCurrency(CurrencyType.Energy);
            // The remaining time is the missing energy times the seconds per unit, minus the time
            // already passed on the timer. Example: max 5, current 2 and 600 s per unit give 1800
            // s. With 2 minutes passed, the result is 28 minutes, shown as "00:28:00".
            TimeSpan timeDifference = new TimeSpan(((maxEnergyForTimer - currentEnergy) * timerDurationInSeconds) * TimeSpan.TicksPerSecond);
            timeDifference -= timer.TimePassed;
            // Clamped at zero, so a timer that has run past its span, or energy already at or
            // above the maximum, shows 00:00:00.
            timeDifference = new TimeSpan(Math.Max(0, timeDifference.Ticks));

            countdownText.text =
                string.Format("{0:00}{1}{2:00}{3}{4:00}", timeDifference.Hours, ":", timeDifference.Minutes,
                    ":", timeDifference.Seconds);
        }

        private void UpdateShopCategoryInventoryItems(HashSet<CurrencyPack> inventoryItems)
        {
            int index = 0;
            foreach (CurrencyPack inventoryItem in inventoryItems)
            {
                // The index pairs each item with its row. This relies on the set being enumerated
                // in the same order as it was in SetupShopCategoryInventoryItems.
                ShopInventoryItemRendererComponent inventoryItemRenderer = shopInventoryItemRenderers[index++];

                long amount = ASingleton<ModelManager>.Instance.Player.GetItemValue(inventoryItem.Id,
                    PlayerInventoryType.Inventory);
                inventoryItemRenderer.ShopInventoryItemAmountText.text = amount.ToString();
                inventoryItemRenderer.ShopInventoryItemEffectText.text =
                    inventoryItem.PackQuantity.ToString();
                inventoryItemRenderer.ShopInventoryItemUseButton.interactable = amount > 0;
            }
        }

        private void SetupShopCategoryInventoryItems(HashSet<CurrencyPack> inventoryItems)
        {
            int index = 0;

            foreach (Item inventoryItem in inventoryItems)
            {
                // A row is created only for a position that has none yet. A repeat call after a
                // transaction therefore adds rows just for items beyond the current count.
                if (shopInventoryItemRenderers.Count <= index)
                {
                    ShopInventoryItemRendererComponent shopInventoryItem =
                        Instantiate(energyItemComponent);
                    shopInventoryItem.name = "inventoryItem_" + inventoryItem.ItemName;
                    shopInventoryItem.transform.SetParent(inventoryContainer);
                    // SetParent keeps the world transform by default, which can change the local
                    // scale, so the scale is reset to one here.
                    shopInventoryItem.transform.localScale = Vector3.one;
                    SpriteProviderUtils.LoadSprite(shopInventoryItem.ShopInventoryItemImage,
                        Utils.GetSpriteName(inventoryItem));
                    // The click lambda captures this local, so each button reports its own item.
                    Item item = inventoryItem;
                    shopInventoryItem.ShopInventoryItemUseButton.onClick.AddListener(
                        () => { HandleShopInventoryItemUseButtonClicked(item); });
                    itemToRenderer.Add(item, shopInventoryItem.GetComponent<ShopInventoryItemRendererComponent>());
                    shopInventoryItemRenderers.Add(shopInventoryItem);
                }

                index++;
            }
        }

        private void HandleShopInventoryItemUseButtonClicked(Item item)
        {
            // Items that are not a CurrencyPack are ignored.
            CurrencyPack pack = item as CurrencyPack;

            if (pack == null)
                return;

            ShopInventoryItemRendererComponent element = itemToRenderer[item];
            // The button is disabled while the currency flies, so repeat taps cannot start more
            // animations. The finish callback enables it again.
            element.ShopInventoryItemUseButton.interactable = false;
            FlyingElementVO flyingElementVo = new FlyingElementVO
            {
                Origin = element.ShopInventoryItemImage.GetComponent<RectTransform>(),
                Currency = CurrencyType.Energy,
                Item = item,
                AmountDelta = 10,
                ElementFinishedAnimating = elementVo =>
                {
                    // The pack is consumed only once the flying animation reports it has finished,
                    // and then the dialog closes.
                    pack.Consume();
                    element.ShopInventoryItemUseButton.interactable = true;
                    Close();
                }
            };

            Signals.Get<AnimateCurrencyAddSignal>().Dispatch(flyingElementVo);
        }

        private static HashSet<CurrencyPack> GetCurrentCategoryInventory(ShopCategory shopCategory)
        {
            var shopItemPacks =
                ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);
            // A set is used because the same pack can appear in several shop packs but must get
            // only one row.
            var uniqueItems = new HashSet<CurrencyPack>();

            for (int i = 0; i < shopItemPacks.Count; i++)
            {
                var shopItemPack = shopItemPacks[i];

                if (shopItemPack.ShopCategory != shopCategory || shopItemPack.IsVideoAdPack)
                    continue;

                for (int j = 0; j < shopItemPack.PackageContents.Count; j++)
                {
                    var itemValue = shopItemPack.PackageContents[j];
                    CurrencyPack inventoryItem;

                    // Entries for which the lookup fails are skipped.
                    if (
                        !ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(itemValue.Item,
                            out inventoryItem))
                        continue;

                    if (uniqueItems.Contains(inventoryItem))
                        continue;

                    uniqueItems.Add(inventoryItem);
                }
            }

            return uniqueItems;
        }

        public void UI_GoToShop()
        {
            // Close runs first, so the timer handler is removed and any energy notification is
            // dispatched before TimerManager is paused and navigation to the shop starts.
            Close();

            ASingleton<TimerManager>.Instance.Pause();

            Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Shop);
        }

        public override void Close()
        {
            Zenlevel.HOG.Timer.Timer timer = ASingleton<TimerManager>.Instance.GetTimer(timedItemPackId);
            // The tick handler is removed before the base close, so the countdown stops updating
            // once the dialog closes.
            timer.OnTick -= HandleOnTick;

            base.Close();

            // An energy-depleted game notification is raised only while a game session is running.
            if (ASingleton<GameSessionController>.Instance.Running)
            {
                Signals.Get<DisplayGameNotificationSignal>()
                    .Dispatch(new GameNotificationVO(GameNotificationType.EnergyDepleted));
            }
        }
    }
}

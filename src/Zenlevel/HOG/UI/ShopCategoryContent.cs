namespace Zenlevel.HOG.UI
{

    using System.Collections.Generic;
    using Inventory;
    using Inventory.Items;
    using Messaging;
    using Metagame;
    using Model;
    using Shop;
    using Transactions;
    using TutorialSystem;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A shop category content is a UI panel with:
    ///  -a background image sprite
    ///  -warning message when there are no items in the category
    ///  -an instantiated rectTransform designed to contain all item rect
    ///   transforms for this shop category
    ///  The most important part is that the rectTransform MUST be set to 0-1 for Left, Right, Top and Bottom
    ///  AND Pos X, Pos Y, Height and Width MUST be 0. This insures that the dimensions of the graphical representation
    ///  will always match the container provided via code
    /// </summary>
    public class ShopCategoryContent : MonoBehaviour
    {

        /// <summary>
        /// The image of the background used for this shopping category.
        /// </summary>
        [SerializeField]
        private Image characterImage;

        /// <summary>
        /// The warning message that will appear when we don't have any items in this shop category.
        /// </summary>
        [SerializeField]
        private Text noConnectionWarning;

        /// <summary>
        /// The shop item container that will host all the shop items for this category.
        /// </summary>
        [SerializeField]
        private RectTransform shopItemContainer;

        /// <summary>
        /// The prefab used for generating RectTransforms for each item in the category.
        /// </summary>
        [SerializeField]
        private ShopItemRendererComponent shopItemRendererPrefab;

        /// <summary>
        /// The shop category.
        /// </summary>
        [SerializeField]
        private ShopCategory shopCategory;

        /// <summary>
        /// The list containing references to all displayed items (prefab representations).
        /// </summary>
        private List<ShopItemRendererComponent> shopItemRenderers = new List<ShopItemRendererComponent>();

        /// <summary>
        /// The current shop categories inventory.
        /// </summary>
        [SerializeField]
        private bool showInventory;

        /// <summary>
        /// Can or can't items from the inventory be used.
        /// </summary>
        [SerializeField]
        private bool inventoryItemsUseable;

        /// <summary>
        /// The rect transform that will host all the inventory items for this shop category.
        /// </summary>
        [SerializeField]
        private RectTransform shopInventoryContainer;

        /// <summary>
        ///  The prefab used for generating RectTransforms for each inventory item in the category.
        /// </summary>
        [SerializeField]
        private ShopInventoryItemRendererComponent shopInventoryItemRendererPrefab;

        /// <summary>
        /// The list containing references to all displayed inventory items (prefab representations).
        /// </summary>
        private List<ShopInventoryItemRendererComponent> shopInventoryItemRenderers =
            new List<ShopInventoryItemRendererComponent>();

        /// <summary>
        /// Gets the shop category.
        /// </summary>
        /// <value>The shop category.</value>
        public ShopCategory ShopCategory
        {
            get
            {
                return this.shopCategory;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance show inventory.
        /// </summary>
        /// <value><c>true</c> if this instance show inventory; otherwise, <c>false</c>.</value>
        public bool ShowInventory
        {
            get
            {
                return this.showInventory;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance inventory items useable.
        /// </summary>
        /// <value><c>true</c> if this instance inventory items useable; otherwise, <c>false</c>.</value>
        public bool InventoryItemsUseable
        {
            get
            {
                return this.inventoryItemsUseable;
            }
        }

        /// <summary>
        /// Called when the object becomes enabled and activ
        /// </summary>
        private void OnEnable()
        {
            this.CheckEmptyProductList();
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            // Unlike Start, this does not call UpdateItems; it only rebinds the renderers through
            // SetData.
            List<ShopItemPack> shopItemPacks = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);
            this.SetupItems(shopItemPacks);
            this.CheckEmptyProductList();
        }

        /// <summary>
        /// Ccalled at the start of a shop item. Refreshes the item packs.
        /// </summary>
        private void Start()
        {
            // Removed again in OnDestroy.
            Signals.Get<TransactionSuccesfulSignal>().AddListener(this.HandleTransactionSuccesful);

            List<ShopItemPack> shopItemPacks = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);
            this.SetupItems(shopItemPacks);
            this.UpdateItems(shopItemPacks);
            this.CheckEmptyProductList();

            // -- inventory generation
            if (this.shopInventoryContainer == null)
            {
                // Without an inventory container, only the shop packs are set up.
                return;
            }
            // Children are destroyed in reverse order so that the removals do not shift the
            // indices still to be visited.
            for (int i = this.shopInventoryContainer.transform.childCount - 1; i >= 0; --i)
            {
                Destroy(this.shopInventoryContainer.transform.GetChild(i).gameObject);
            }

            this.shopInventoryItemRenderers.Clear();

            if (!this.showInventory)
            {
                return;
            }

            // The same set instance is used for both setup and update, so both walk it in one
            // order and the renderer at each index matches its item.
            HashSet<Item> currentCategoryInventory = GetCurrentCategoryInventory(this.shopCategory);
            
            SetupShopCategoryInventoryItems(currentCategoryInventory, this.inventoryItemsUseable);
            UpdateShopCategoryInventoryItems(currentCategoryInventory, this.inventoryItemsUseable);
            // -- inventory generation
        }

        /// <summary>
        /// Called when the object is destroyed. Stops listening to transactions.
        /// </summary>
        private void OnDestroy()
        {
            Signals.Get<TransactionSuccesfulSignal>().RemoveListener(this.HandleTransactionSuccesful);
        }

        /// <summary>
        /// Handles the transaction succesful.
        /// </summary>
        private void HandleTransactionSuccesful(Transaction transaction)
        {
            // -- item inventory update
            if (this.showInventory)
            {
                // This relies on the category inventory having the same items, in the same order,
                // as when the renderers were created; a larger set overruns
                // shopInventoryItemRenderers.
                HashSet<Item> currentCategoryInventory = GetCurrentCategoryInventory(this.shopCategory);
                UpdateShopCategoryInventoryItems(currentCategoryInventory, this.inventoryItemsUseable);
            }
            // -- item inventory update
            
            
            var shopItemPacks = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);

            this.UpdateItems(shopItemPacks);
        }

        /// <summary>
        /// Handles the shop inventory item use button clicked.
        /// </summary>
        /// <param name="item">Item.</param>
        private void HandleShopInventoryItemUseButtonClicked(Item item)
        {
            // Only currency packs can be consumed here; other items are ignored.
            CurrencyPack currencyPack = item as CurrencyPack;

            if (currencyPack == null)
            {
                return;
            }

            currencyPack.Consume();

            HashSet<Item> currentCategoryInventory = GetCurrentCategoryInventory(this.shopCategory);
            UpdateShopCategoryInventoryItems(currentCategoryInventory, this.inventoryItemsUseable);
        }

        /// <summary>
        /// Updates the shop category inventory items.
        /// </summary>
        /// <param name="inventoryItems">Inventory items.</param>
        /// <param name="inventoryItemsUseable">If set to <c>true</c> inventory items useable.</param>
        private void UpdateShopCategoryInventoryItems(HashSet<Item> inventoryItems, bool inventoryItemsUseable)
        {
            int counter = 0;
            foreach (Item item in inventoryItems)
            {
                // Renderers are matched to items by position, so this list must be in step with
                // the set given to SetupShopCategoryInventoryItems.
                ShopInventoryItemRendererComponent current = this.shopInventoryItemRenderers[counter++];

                long playerItemTotalAmount = ModelManager.Instance.Player.GetItemValue(item.Id, Zenlevel.HOG.Profile.PlayerInventoryType.Inventory);

                Hint hint;
                if (ModelManager.Instance.ItemDatabase.TryGetItemById(item.Id, out hint))
                {
                    // A cap of 99999 or more is treated as unlimited, so only the amount is shown;
                    // a cap of 10 with 3 owned shows "3/10".
                    if (hint.Cap < 99999)
                    {
                        current.ShopInventoryItemAmountText.text = playerItemTotalAmount.ToString() + "/" + hint.Cap;
                    }
                    else
                    {
                        current.ShopInventoryItemAmountText.text = playerItemTotalAmount.ToString();
                    }
                }
                else
                {
                    current.ShopInventoryItemAmountText.text = playerItemTotalAmount.ToString();
                }
                
                // The effect text, effect icon and quantity background are visible only for
                // currency packs.
                bool isCurrencyPack = item is CurrencyPack;
                current.ShopInventoryItemEffectText.gameObject.SetActive(isCurrencyPack);
                current.ShopInventoryItemEffectIcon.gameObject.SetActive(isCurrencyPack);

                if (isCurrencyPack)
                {
                    CurrencyPack currencyPack = item as CurrencyPack;
                    current.ShopInventoryItemEffectText.text = currencyPack.PackQuantity.ToString();
                    SpriteProviderUtils.LoadSprite(
                        current.ShopInventoryItemEffectIcon,
                        Utils.GetSpriteName(currencyPack.CurrencyType.GetItem(), "icon"));
                }
                
                current.ShopInventoryItemQtyBg.SetActive(isCurrencyPack);

                if (inventoryItemsUseable)
                {
                    // When items are not usable, the use button is hidden in setup and its
                    // interactable state is left untouched.
                    current.ShopInventoryItemUseButton.interactable = playerItemTotalAmount > 0;
                }
            }
        }

        /// <summary>
        /// Setups the shop category inventory items.
        /// </summary>
        /// <param name="inventoryItems">Inventory items.</param>
        /// <param name="inventoryItemsUseable">If set to <c>true</c> inventory items useable.</param>
        private void SetupShopCategoryInventoryItems(HashSet<Item> inventoryItems, bool inventoryItemsUseable)
        {
            foreach (Item item in inventoryItems)
            {
                ShopInventoryItemRendererComponent inventoryItemRenderer = Instantiate(this.shopInventoryItemRendererPrefab) as ShopInventoryItemRendererComponent;
                inventoryItemRenderer.name = "inventoryItem_" + item.ItemName;
                inventoryItemRenderer.transform.SetParent(this.shopInventoryContainer);
                inventoryItemRenderer.transform.localScale = Vector3.one;

                // The image is registered under "shop_container_" plus the item name.
                UIRegistryComponent uiComponent = inventoryItemRenderer.ShopInventoryItemImage.gameObject.AddComponent<UIRegistryComponent>();
                uiComponent.ElementId = "shop_container_" + item.ItemName;
                uiComponent.Register();

                SpriteProviderUtils.LoadSprite(
                    inventoryItemRenderer.ShopInventoryItemImage,
                    Utils.GetSpriteName(item, "icon"));

                inventoryItemRenderer.ShopInventoryItemUseButton.gameObject.SetActive(inventoryItemsUseable);
                
                if (inventoryItemsUseable)
                {
                    inventoryItemRenderer.ShopInventoryItemUseButton.onClick.AddListener(
                        () =>
                        {
                            if (item is CurrencyPack)
                            {
                                var currencyPack = item as CurrencyPack;
                                var vo = new FlyingElementVO();

                                // Input is blocked while the currency flies; the block is lifted
                                // in the finish callback before the pack is consumed.
                                Signals.Get<BlockSignal>().Dispatch(false);
                                
                                vo.Origin = inventoryItemRenderer.transform as RectTransform;
                                // The button is disabled during the animation, so a second tap
                                // cannot start another one.
                                inventoryItemRenderer.ShopInventoryItemUseButton.interactable = false;
                                vo.Currency = currencyPack.CurrencyType;
                                vo.PingWhenFinished = true;
                                // The pack is consumed only when the animation finishes, not when
                                // the button is tapped.
                                vo.ElementFinishedAnimating = (finishedElement) =>
                                    {
                                        inventoryItemRenderer.ShopInventoryItemUseButton.interactable = true;
                                        Signals.Get<UnblockSignal>().Dispatch();
                                        this.HandleShopInventoryItemUseButtonClicked(
                                            item);
                                    }
                                ;
                                vo.AmountDelta = currencyPack.PackQuantity;
                                Signals.Get<AnimateCurrencyAddSignal>().Dispatch(vo);
                            }
                            else
                            {
                                this.HandleShopInventoryItemUseButtonClicked(
                                    item);    
                            }
                        });
                }

                this.shopInventoryItemRenderers.Add(inventoryItemRenderer);
            }
        }

        /// <summary>
        /// Gets a nonredundant hashset with the Inventory items in a certain Category.
        /// </summary>
        private static HashSet<Item> GetCurrentCategoryInventory(ShopCategory shopCategory)
        {
            List<ShopItemPack> items = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<ShopItemPack>(ItemType.ShopItemPack);

            var uniqueItems = new HashSet<Item>();

            for (int i = 0; i < items.Count; i++)
            {
                ShopItemPack item = items[i];

                if (item.ShopCategory != shopCategory)
                {
                    continue;
                }

                // Video-ad packs whose first content is energy are left out of the inventory. A
                // pack with empty PackageContents throws here.
                if (item.IsVideoAdPack && item.PackageContents[0].Item == CurrencyTypeExtensions.GetItemId(CurrencyType.Energy))
                {
                    continue;
                }

                for (int j = 0; j < item.PackageContents.Count; j++)
                {
                    var itemValue = item.PackageContents[j];
                    Item inventoryItem;

                    if (!ModelManager.Instance.ItemDatabase.TryGetItemById(itemValue.Item, out inventoryItem))
                    {
                        continue;
                    }

                    // A HashSet already drops duplicates on Add, so this check only skips the
                    // call; the first pack listing an item decides its position.
                    if (uniqueItems.Contains(inventoryItem))
                    {
                        continue;
                    }

                    uniqueItems.Add(inventoryItem);
                }
            }

            return uniqueItems;
        }

        /// <summary>
        /// creates the empty items instances in this category
        /// </summary>
        /// <param name="shopItemPacks">The entire list of items that are coming from server.</param>
        private void SetupItems(List<ShopItemPack> shopItemPacks)
        {
            int counter = 0;

            for (var i = 0; i < shopItemPacks.Count; i++)
            {
                var itemPack = shopItemPacks[i];
                if (itemPack.ShopCategory != this.shopCategory)
                {
                    continue;
                }

                ShopItemRendererComponent shopItem;
                
                // Renderers are reused by index and new ones are created only when there are more
                // packs than renderers. Extra renderers from an earlier, longer list are neither
                // removed nor hidden.
                if (this.shopItemRenderers.Count <= counter)
                {
                    shopItem = Instantiate(this.shopItemRendererPrefab);
                    shopItem.name = "shopItemRenderer_" + itemPack.ItemName;
                    shopItem.transform.SetParent(shopItemContainer.transform);
                    shopItem.transform.localScale = Vector3.one;
                    this.shopItemRenderers.Add(shopItem);
                }
                else
                {
                    shopItem = this.shopItemRenderers[counter];
                }
                counter++;
                shopItem.SetData(itemPack);
            }

            // Each renderer whose pack starts with energy is moved to the front. Several such
            // renderers end up in reverse order, since the last one moved comes first.
            for (int i = 0; i < this.shopItemRenderers.Count; i++)
            {
                if (shopItemRenderers[i].CurrentShopItemPack.PackageContents[0].Item
                    == CurrencyTypeExtensions.GetItemId(CurrencyType.Energy))
                {
                    shopItemRenderers[i].transform.SetAsFirstSibling();
                }
            }
        }

        /// <summary>
        /// Checks whether to display the empty list warning.
        /// </summary>
        private void CheckEmptyProductList()
        {
            // Despite its name, this flag is true only when no renderer is active in the
            // hierarchy, and it directly drives whether the warning is shown.
            bool anyItemIsVisible = true;
            for (int j = 0; j < shopItemRenderers.Count; j++)
            {
                if (shopItemRenderers[j].gameObject.activeInHierarchy)
                {
                    anyItemIsVisible = false;
                    break;
                }
            }

            // Show the warning only when no item renderer is active.
            if (noConnectionWarning != null)
            {
                noConnectionWarning.gameObject.SetActive(anyItemIsVisible);
            }
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="shopItemPacks">Shop item pack.</param>
        private void UpdateItems(List<ShopItemPack> shopItemPacks)
        {
            int counter = 0;
            for (int i = 0; i < shopItemPacks.Count; i++)
            {
                // Once every renderer is used, the remaining packs are skipped rather than given
                // new renderers; only SetupItems creates renderers.
                if (counter >= this.shopItemRenderers.Count)
                {
                    continue;
                }
                var itemPack = shopItemPacks[i];
                if (itemPack.ShopCategory != this.shopCategory)
                {
                    continue;
                }

                var shopItem = this.shopItemRenderers[counter++];

                shopItem.UpdateItem(itemPack);
            }

            this.CheckEmptyProductList();
        }

        /// <summary>
        /// Initially sets scroll bar to beginning.
        /// </summary>
        public void InitiallySetScrollbar()
        {
            // This throws if there is no ScrollRect among the children. A value of 0 is the left
            // end.
            this.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = 0;
        }

    }
}

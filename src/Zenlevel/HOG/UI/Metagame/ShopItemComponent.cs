/*
 * Shows one shop entry from a ShopItemConfig and buys it on request. Assigning ShopItemConfig
 * fills the name, icon, price and amount texts. OnBuy hands packs to the shop manager and
 * otherwise credits the configured amount of the item through a transaction, logging each credited
 * item's new inventory value.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Transactions;
using Zenlevel.Loca;
using Zenlevel.Logging;
using Net.Zenlevel;

namespace Zenlevel.HOG.UI.Metagame
{
    public class ShopItemComponent : MonoBehaviour
    {
        [SerializeField]
        protected ShopItemConfig shopItemConfig;
        [SerializeField]
        protected Text ammountText;
        [SerializeField]
        protected Text priceText;
        [SerializeField]
        protected Text nameText;
        [SerializeField]
        protected Image imageItem;
        [SerializeField]
        protected Button button;
        private Item item;

        public ShopItemConfig ShopItemConfig
        {
            get
            {
                return shopItemConfig;
            }

            set
            {
                shopItemConfig = value;
                item = shopItemConfig.Item;
                nameText.text = Localization.GetLocaText(item.name);
                SpriteProviderUtils.LoadSprite(imageItem, item.GetSpriteName("icon"));
                // The price is shown with two decimals and the amount with an x prefix, so a price
                // of 3 and an amount of 5 read 3.00 and x5.
                priceText.text = string.Format("{0:0.00}", shopItemConfig.Price);
                ammountText.text = string.Format("x{0}", shopItemConfig.Ammount);
            }
        }

        public void OnBuy()
        {
            // The transaction is used only on the non-pack path; a ShopItemPack goes to
            // ShopManager.AttemptPurchase instead.
            var transaction = new Transaction();
            transaction.Credits.Add(new TransactionElement(item.Id, (int)shopItemConfig.Ammount));

            if (shopItemConfig.Item is ShopItemPack)
            {
                ShopManager.Instance.AttemptPurchase(item as ShopItemPack);
            }
            else
            {
                // Logging happens only when the transaction manager reports success.
                if (TransactionManager.Instance.AttemptTransaction(transaction))
                {
                    foreach (TransactionElement element in transaction.Credits)
                    {
                        HogLog.Log(string.Format("{2} item id {0} Added! New Ammount: {1}", element.ItemId, ModelManager.Instance.Player.GetItemValue(element.ItemId, Profile.PlayerInventoryType.Inventory), (int)shopItemConfig.Ammount));
                    }
                }
            }
        }
    }
}

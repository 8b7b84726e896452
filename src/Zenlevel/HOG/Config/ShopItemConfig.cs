/*
 * Shop entry asset holding an item id, a price and an amount. It also exposes a display name
 * inherited from AMetagameUIConfig.
 */
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.Config
{
    [CreateAssetMenu(fileName = "ShopItemConfig", menuName = "Configuration/ShopItemConfig")]
    public class ShopItemConfig : AMetagameUIConfig
    {
        [SerializeField]
        [ForeignKey(typeof(Item))]
        private int item;

        [SerializeField]
        private float price;

        [SerializeField]
        private float ammount;

        public Item Item
        {
            get
            {
                // Looks the item up on every read, with no caching. The lookup's return value is
                // ignored, so an unknown id yields whatever the out value holds, and nothing is
                // logged.
                Item itemResult;
                ModelManager.Instance.ItemDatabase.TryGetItemById(item, out itemResult);

                return itemResult;
            }
        }

        public float Price
        {
            get { return price; }
        }

        public float Ammount
        {
            get { return ammount; }
        }

        public string DisplayName1
        {
            get { return displayName; }
        }
    }
}

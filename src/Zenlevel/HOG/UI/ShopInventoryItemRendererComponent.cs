/*
 * Holds the inspector-assigned parts of one inventory entry in the shop and exposes each through a
 * read-only property. These parts are the item image, the use button, the amount text, the effect
 * icon and text, and the quantity background object. It has no logic of its own.
 */
using UnityEngine;
using Zenlevel.HOG.UI;
using UnityEngine.UI;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Config;

namespace Zenlevel.HOG.UI
{
    public class ShopInventoryItemRendererComponent : MonoBehaviour
    {
        #region InEditorProperties

        [SerializeField]
        Image shopInventoryItemImage;
        [SerializeField]
        Button shopInventoryItemUseButton;
        [SerializeField]
        Text shopInventoryItemAmountText;
        [SerializeField]
        Image shopInventoryItemEffectIcon;
        [SerializeField]
        Text shopInventoryItemEffectText;
        [SerializeField]
        GameObject shopInventoryItemQtyBg;

        public Image ShopInventoryItemImage
        {
            get { return shopInventoryItemImage; }
        }

        public Button ShopInventoryItemUseButton
        {
            get { return shopInventoryItemUseButton; }
        }

        public Text ShopInventoryItemAmountText
        {
            get { return shopInventoryItemAmountText; }
        }

        public Text ShopInventoryItemEffectText
        {
            get { return shopInventoryItemEffectText; }
        }

        public Image ShopInventoryItemEffectIcon
        {
            get { return shopInventoryItemEffectIcon; }
        }

        public GameObject ShopInventoryItemQtyBg
        {
            get { return shopInventoryItemQtyBg; }
        }

        #endregion InEditorProperties
    }
}

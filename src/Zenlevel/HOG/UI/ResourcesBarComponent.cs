/*
 * Displays one currency as an icon, a label and an optional shop button. SetData binds the wallet
 * and shows its amount. Show loads the icon and hides the shop button for soft currency.
 * AddListeners and RemoveListeners are paired subscriptions to transaction updates, fake update
 * signals and the shop click. Energy is displayed against the configured timed cap.
 */
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Transactions;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class ResourcesBarComponent : MonoBehaviour
    {
        [SerializeField] private Text label;
        [SerializeField] private Image icon;
        [SerializeField] private Button shopButton;
        [SerializeField] private Image floatingResourcePrefab;
        [SerializeField] private Wallet resourceItem;

        public int ResourceId => resourceItem.Id;
        public Image CurrencyIcon => icon;

        public void UpdateRestriction(bool isRestricted)
        {
            // This disables the Button behaviour only; the button stays visible.
            shopButton.enabled = !isRestricted;
        }

        public void SetData(Wallet walletItem)
        {
            resourceItem = walletItem;
            RefreshAmount();
        }

        public void Show()
        {
            var iconName = resourceItem.GetSpriteName("icon");
            SpriteProviderUtils.LoadSprite(icon, iconName);

            shopButton.gameObject.SetActive(resourceItem.CurrencyType != CurrencyType.SoftCurrency);
        }

        public void RefreshAmount(long amount = -1)
        {
            // Any value ≤ 0, including an explicit 0, is replaced by the stored inventory value.
            amount = amount > 0 ? amount : ASingleton<ModelManager>.Instance.Player.GetItemValue(resourceItem.Id, PlayerInventoryType.Inventory);

            if (resourceItem.CurrencyType == CurrencyType.Energy)
            {
                // For example, 12 energy with a cap of 20 shows "12/20".
                label.text = string.Format("{0}/{1}", amount, ASingleton<ConfigManager>.Instance.EnergyConfig.TimedEnergyCap);
            }
            else
            {
                label.text = amount.ToString();
            }
        }

        public void AddListeners()
        {
            Signals.Get<FakeResourcesUpdateSignal>().AddListener(OnFakeResourcesUpdate);
            ASingleton<TransactionManager>.Instance.AddListener(resourceItem.Id, HandleResourceTransactionSuccessful, PlayerInventoryType.Inventory);
            shopButton.onClick.AddListener(HandleShopButtonClicked);
        }

        public void RemoveListeners()
        {
            Signals.Get<FakeResourcesUpdateSignal>().RemoveListener(OnFakeResourcesUpdate);
            ASingleton<TransactionManager>.Instance.RemoveListener(resourceItem.Id, HandleResourceTransactionSuccessful, PlayerInventoryType.Inventory);
            shopButton.onClick.RemoveListener(HandleShopButtonClicked);
        }

        private void HandleShopButtonClicked()
        {
            // Currency types without a mapping open the shop with ShopCategory.None.
            ShopCategory shopCategory = ShopCategory.None;

            switch (resourceItem.CurrencyType)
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
                default:
                    break;
            }

            // "resources_bar" is passed along with the category as the second shop argument.
            ASingleton<UIManager>.Instance.OpenDialog<Metagame.ShopDialogProperties>("ShopDialog", new Metagame.ShopDialogProperties(shopCategory, "resources_bar"));
        }

        private void HandleResourceTransactionSuccessful(int itemId, long value, TransactionStepType type)
        {
            // The transaction arguments are ignored; the amount is re-read from inventory.
            RefreshAmount();
        }

        private void OnFakeResourcesUpdate(CurrencyType resource, int deltaAmount)
        {
            if (resource == resourceItem.CurrencyType)
            {
                // The label shows the stored value plus the delta without changing inventory, so
                // 50 stored with a delta of 10 shows 60.
                RefreshAmount(ASingleton<ModelManager>.Instance.Player.GetItemValue(resourceItem.Id, PlayerInventoryType.Inventory) + deltaAmount);
            }
        }
    }
}

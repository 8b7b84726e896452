// The shop dialog opened through UIManager shows a tab per category with a card per pack; a card's buy button pays a
// pack with currency (the spend flies to the card, the contents fly out, then ShopManager makes the transaction), a
// real-money pack goes to the store through ShopManager and HogIAPManager, and an ad pack waits on a ready ad.
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Source.Zenlevel.HOG.UI.Metagame;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Facebook;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

public class ShopTests : System.IDisposable
{
    /// <summary>The game's listeners go with the test, so no later test hears them.</summary>
    public void Dispose() { TestKit.Reset(); }

    const int Coins = 4, Gems = 5;

    static ShopItemPack Pack(int id, string name, ShopCategory category, params object[] fields)
    {
        return Boot.Item<ShopItemPack>(id, name, new object[] { "shopCategory", category }.Concat(fields).ToArray());
    }

    /// <summary>The shop dialog prefab (a tab per category, a card per pack) registered with the UI and opened on a category.</summary>
    static ShopDialogController OpenShop(ShopCategory open, params ShopCategory[] tabs)
    {
        var prefabs = Boot.Canvas();
        var button = Boot.UI<IconButton>("IconButton", prefabs);
        button.Icon = Boot.UI<Image>("Icon", button);
        button.Label = Boot.UI<Text>("Label", button);
        var card = Boot.UI<ShopItemRendererComponent>("ShopItemRenderer", prefabs).Wire()
            .Set("shopItemEffectRendererPrefab", Boot.UI<ShopItemEffectRenderer>("ItemEffect", prefabs).Wire())
            .Set("noVideoAdOverlay", Boot.UI<VideoAdTimerComponent>("NoVideoAd", prefabs).Wire()).Set("iconButton", button);
        button.transform.SetParent(card.Get<GameObject>("buyButton").transform, false);
        card.Get<VideoAdTimerComponent>("noVideoAdOverlay").transform.SetParent(card.transform, false);

        var dialog = Boot.UI<RectTransform>("ShopDialog");
        dialog.gameObject.SetActive(false);
        dialog.gameObject.AddComponent<DialogTabControlsComponent>().Wire()
            .Set("tabsPrefabs", tabs.Select(category => Tab(prefabs, category, card)).ToArray())
            .Set("controls", Boot.UI<HorizontalLayoutGroup>("Tabs", dialog)).Set("ControlButtonPrefab", Boot.UI<DialogTabControlButton>("TabButton", prefabs).Wire());
        var shop = dialog.gameObject.AddComponent<ShopDialogController>().Set("properties", new ShopDialogProperties(ShopCategory.None, null));
        UIManager.Instance.RegisterScreen("ShopDialog", shop, dialog);
        UIManager.Instance.OpenDialog("ShopDialog", new ShopDialogProperties(open, "test"));
        Boot.Frames(() => Card(shop) != null, 10);
        return shop;
    }

    static DialogTabComponent Tab(Transform prefabs, ShopCategory category, ShopItemRendererComponent card)
    {
        var tab = Boot.UI<DialogTabComponent>(category + "Tab", prefabs);
        var scroll = Boot.UI<ScrollRect>("Scroll", tab);
        scroll.viewport = Boot.UI<RectTransform>("Viewport", scroll);
        scroll.content = Boot.UI<RectTransform>("Items", scroll.viewport);
        tab.gameObject.AddComponent<ShopCategoryContent>().Set("shopItemContainer", scroll.content).Wire()
            .Set("shopCategory", category).Set("shopItemRendererPrefab", card).Set("showInventory", true).Set("inventoryItemsUseable", true)
            .Set("shopInventoryItemRendererPrefab", Boot.UI<ShopInventoryItemRendererComponent>("InventoryItem", prefabs).Wire());
        return tab;
    }

    /// <summary>The card shown in the open tab.</summary>
    static ShopItemRendererComponent Card(ShopDialogController shop)
    {
        return shop.GetComponentsInChildren<ShopItemRendererComponent>().FirstOrDefault();
    }

    [Fact]
    public void CurrencyPurchaseGivesContentsAndIsSaved()
    {
        Boot.Game(Pack(20, "gems_for_coins", ShopCategory.Money, "currency", CurrencyType.SoftCurrency, "price", 40,
            "packageContents", Boot.Values(Gems, 3)));
        ShopManager.Instance.Initialize();
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Coins, ShopCategory.Money);
        var card = Card(shop);
        Assert.Equal("gems_for_coins", card.CurrentShopItemPack.ItemName);
        bool bought = false;
        Zenlevel.HOG.Messaging.Signals.Get<ShopPurchaseSignal>().AddListener(pack => bought = true);

        EventSystem.SendClick(card.Get<IconButton>("iconButton").gameObject);
        Assert.True(Boot.Frames(() => bought));

        var reloaded = PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase);
        Assert.Equal(60, reloaded.GetItemValue(Coins));
        Assert.Equal(3, reloaded.GetItemValue(Gems));
    }

    static ShopItemPack GemsForMoney()
    {
        return Pack(21, "gems_for_money", ShopCategory.Money, "appStoreProductId", "com.hog.gems10", "packageContents", Boot.Values(Gems, 10));
    }

    /// <summary>Presses the card's buy button and runs frames until the purchase flow hides the lock panel again.</summary>
    static void Buy(ShopItemRendererComponent card, int seconds = 1)
    {
        bool done = false;
        Callback hidden = () => done = true;
        Signals.Get<HideLockPanelSignal>().AddListener(hidden);
        EventSystem.SendClick(card.Get<IconButton>("iconButton").gameObject);
        Assert.True(Boot.Wait(() => done, seconds));
        Signals.Get<HideLockPanelSignal>().RemoveListener(hidden);
    }

    [Fact]
    public void GuestIsAskedToSignInBeforeRealMoneyPurchase()
    {
        Boot.Game(GemsForMoney());
        ModelManager.Instance.Player.AuthenticationProvider = AuthenticationProvider.Guest;
        HogIAPManager.Instance.Initialize();
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Money);
        var popup = Boot.UI<RectTransform>("ConfirmationPopup");
        popup.gameObject.SetActive(false);
        UIManager.Instance.RegisterScreen("ConfirmationPopup", popup.gameObject.AddComponent<ConfirmationPopupController>().Wire(), popup);
        bool locked = false;
        Signals.Get<ShowLockPanelSignal>().AddListener(text => locked = true);

        EventSystem.SendClick(Card(shop).Get<IconButton>("iconButton").gameObject);
        Assert.Equal("ConfirmationPopup", UIManager.Instance.CurrentDialog.ScreenId);
        Assert.Equal("ui.shop.facebook.notconnected", popup.GetComponent<ConfirmationPopupController>().Get<ConfirmationPopupProperties>("properties").MessageLocaId);
        Assert.False(locked);
        Assert.False(ModelManager.Instance.Player.HasItem(Gems));
    }

    [Fact]
    public void SignedInRealMoneyPurchaseStaysUnpaid()
    {
        using (var server = new Boot.Server())
        {
            Boot.Game(GemsForMoney());
            ShopManager.Instance.Initialize();
            HogIAPManager.Instance.Initialize();
            FacebookManager.Instance.Initialize();
            server.Connect();
            FB.TestAccount = new AccessToken("fb-token", "fb-user");
            FacebookManager.Instance.Login(false);
            Assert.True(Boot.Wait(() => NetworkLayerManager.Instance.Login == LoginStatus.Succeded
                && ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Facebook));
            var card = Card(OpenShop(ShopCategory.Money, ShopCategory.Money));
            Assert.Equal(card.CurrentShopItemPack.AppStoreProductId, card.Get<Text>("optionalTitleText").text);

            Buy(card);
            Assert.False(ModelManager.Instance.Player.HasItem(Gems));

            UnityPurchasing.TestStorePays = true;
            Buy(card, 10);
            Assert.False(ModelManager.Instance.Player.HasItem(Gems));
        }
    }

    [Fact]
    public void AdPackIsGivenForAWatchedAd()
    {
        const int Token = 60;
        Boot.Game(Pack(22, "gems_for_ad", ShopCategory.Money, "isVideoAdPack", true, "tokenToDeduce", Token, "packageContents", Boot.Values(Gems, 2)),
            Boot.Item<AdToken>(Token, "storefront_token", "placementId", "rewardedVideo", "cap", 5f));
        ConfigManager.Instance.AdConfig.Get<System.Collections.Generic.List<AdRestrictionConfigEntry>>("restrictions")
            .Add(new AdRestrictionConfigEntry().Set("feature", AdFeature.Storefront).Set("nonPayingUserItem", Token));
        var token = new Transaction();
        token.Credits.Add(new TransactionElement(Token, 1));
        TransactionManager.Instance.AttemptTransaction(token);
        ShopManager.Instance.Initialize();
        var card = Card(OpenShop(ShopCategory.Money, ShopCategory.Money));
        var player = ModelManager.Instance.Player;

        card.HandleVideoAdPurchaseAttempt();
        Boot.Frames(() => false, 100);
        Assert.False(player.HasItem(Gems));

        Advertisement.TestAdReady = true;
        bool bought = false;
        Signals.Get<ShopPurchaseSignal>().AddListener(pack => bought = true);
        card.HandleVideoAdPurchaseAttempt();
        Assert.True(Boot.Frames(() => bought));
        Assert.Equal(2, player.GetItemValue(Gems));
        Assert.False(player.HasItem(Token));
    }

    [Fact]
    public void TooExpensivePackOpensTheCurrencyTab()
    {
        Boot.Game(Pack(20, "gems_for_many_coins", ShopCategory.Money, "currency", CurrencyType.SoftCurrency, "price", 500,
            "packageContents", Boot.Values(Gems, 30)));
        ShopManager.Instance.Initialize();
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Coins, ShopCategory.Money);
        var tabs = shop.GetComponent<DialogTabControlsComponent>();
        Assert.Equal(1, tabs.SelectedId);

        EventSystem.SendClick(Card(shop).Get<IconButton>("iconButton").gameObject);
        Boot.Frames(() => false, 60);
        Assert.Equal(0, tabs.SelectedId);
        Assert.Equal(100, ModelManager.Instance.Player.GetItemValue(Coins));
        Assert.False(ModelManager.Instance.Player.HasItem(Gems));
    }

    [Fact]
    public void OwnedCurrencyPackIsUsedFromTheShop()
    {
        const int Energy = 6, EnergyPack = 70;
        var pack = Boot.Item<CurrencyPack>(EnergyPack, "energy_pack");
        pack.CurrencyType = CurrencyType.Energy;
        pack.PackQuantity = 20;
        Boot.Game(pack, Pack(23, "energy_pack_for_coins", ShopCategory.Energy, "currency", CurrencyType.SoftCurrency, "price", 10,
            "packageContents", Boot.Values(EnergyPack, 1)));
        var owned = new Transaction();
        owned.Credits.Add(new TransactionElement(EnergyPack, 1));
        TransactionManager.Instance.AttemptTransaction(owned);
        ShopManager.Instance.Initialize();
        var shop = OpenShop(ShopCategory.Energy, ShopCategory.Energy);
        var item = shop.GetComponentsInChildren<ShopInventoryItemRendererComponent>().Single();
        Assert.Equal("1", item.ShopInventoryItemAmountText.text);

        EventSystem.SendClick(item.ShopInventoryItemUseButton.gameObject);
        Assert.True(Boot.Frames(() => item.ShopInventoryItemAmountText.text == "0"));
        Assert.Equal(70, ModelManager.Instance.Player.GetItemValue(Energy));
        Assert.False(ModelManager.Instance.Player.HasItem(EnergyPack));
    }
}

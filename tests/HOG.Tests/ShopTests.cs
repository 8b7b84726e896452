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
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

/// <summary>
/// Drives the shop on the game that Game.Boot sets up: each test first defines its packs with Pack
/// and only then opens the dialog through OpenShop, because OpenShop initializes ShopManager. It
/// then clicks a card, an inventory item or the ad handler and runs engine frames until a signal, a
/// tab or a balance shows the result. Signal listeners are added before the click that should raise
/// them, so a signal fired during that click is caught. The coin figures assume the booted player
/// holds 100 coins: 100 stays after the failed 500-coin buy, and 100 - 40 = 60 after the 40-coin
/// buy.
/// </summary>
public class ShopTests
{
    const int Coins = Game.Coins, Gems = Game.Gems;

    /// <summary>
    /// Puts the shopCategory name/value pair in front of the caller's pairs, so fields alternate a
    /// field name and its value, as in "price", 40.
    /// </summary>
    static ShopItemPack Pack(int id, string name, ShopCategory category, params object[] fields)
    {
        return Game.Item<ShopItemPack>(id, name, new object[] { "shopCategory", category }.Concat(fields).ToArray());
    }

    /// <summary>The shop dialog prefab (a tab per category, a card per pack) registered with the UI and opened on a category,
    /// the shop manager reading the packs the test added.</summary>
    static ShopDialogController OpenShop(ShopCategory open, params ShopCategory[] tabs)
    {
        // Runs after the calling test's Pack calls, so the packs the manager reads are the ones
        // already added.
        ShopManager.Instance.Initialize();
        ScreenKit.FlyingElements();
        // The card prefab moves its iconButton under buyButton, so the clicks the tests send to
        // iconButton land inside the buy button.
        var card = ScreenKit.Build<ShopItemRendererComponent>(c => c.Get<IconButton>("iconButton").transform.SetParent(c.Get<GameObject>("buyButton").transform, false), ScreenKit.Prefabs);
        // The dialog is built with category None; the category to show comes from the OpenDialog
        // call below. Tabs are made in the order given, so a tab's index is its position: Coins,
        // Money gives Coins 0 and Money 1.
        var shop = ScreenKit.Screen<ShopDialogController>("ShopDialog", s => s.Set("properties", new ShopDialogProperties(ShopCategory.None, null))
            .gameObject.AddComponent<DialogTabControlsComponent>().Wire().Set("tabsPrefabs", tabs.Select(category => Tab(category, card)).ToArray()));
        UIManager.Instance.OpenDialog("ShopDialog", new ShopDialogProperties(open, "test"));
        // Stops once a card exists or after 10 frames of 1/30 s; it does not assert, so a shop
        // that never shows a card appears later as a null card.
        EngineLoop.Run(() => Card(shop) != null, 1f / 30f, 10);
        return shop;
    }

    static DialogTabComponent Tab(ShopCategory category, ShopItemRendererComponent card)
    {
        // Each tab holds a ScrollRect whose content is the container ShopCategoryContent fills
        // with cards of its category.
        var tab = ScreenKit.UI<DialogTabComponent>(category + "Tab", ScreenKit.Prefabs);
        var scroll = ScreenKit.UI<ScrollRect>("Scroll", tab);
        scroll.viewport = ScreenKit.UI<RectTransform>("Viewport", scroll);
        scroll.content = ScreenKit.UI<RectTransform>("Items", scroll.viewport);
        tab.gameObject.AddComponent<ShopCategoryContent>().Set("shopItemContainer", scroll.content).Wire()
            .Set("shopCategory", category).Set("shopItemRendererPrefab", card).Set("showInventory", true).Set("inventoryItemsUseable", true);
        return tab;
    }

    /// <summary>The card shown in the open tab.</summary>
    static ShopItemRendererComponent Card(ShopDialogController shop)
    {
        // FirstOrDefault gives null while no card exists, which is the condition OpenShop waits
        // on.
        return shop.GetComponentsInChildren<ShopItemRendererComponent>().FirstOrDefault();
    }

    [Fact]
    public void CurrencyPurchaseGivesContentsAndIsSaved()
    {
        Game.Boot();
        // Pack 20 costs 40 soft currency and gives 3 gems.
        Pack(20, "gems_for_coins", ShopCategory.Money, "currency", CurrencyType.SoftCurrency, "price", 40, "packageContents", Game.Values(Gems, 3));
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Coins, ShopCategory.Money);
        var card = Card(shop);
        Assert.Equal("gems_for_coins", card.CurrentShopItemPack.ItemName);
        // A pack that is not an ad pack keeps its video ad button hidden.
        Assert.False(card.Get<GameObject>("videoAdButton").activeSelf);
        bool bought = false;
        Zenlevel.HOG.Messaging.Signals.Get<ShopPurchaseSignal>().AddListener(pack => bought = true);

        EventSystem.SendClick(card.Get<IconButton>("iconButton").gameObject);
        Assert.True(EngineLoop.Run(() => bought));

        // Reads the profile back through PlayerProfile.Retrieve, so 60 coins and 3 gems show what
        // was stored, not only what the live player holds.
        var reloaded = PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase);
        Assert.Equal(60, reloaded.GetItemValue(Coins));
        Assert.Equal(3, reloaded.GetItemValue(Gems));
    }

    static ShopItemPack GemsForMoney()
    {
        // Has an app store product id and no currency or price, which makes it a real-money pack.
        return Pack(21, "gems_for_money", ShopCategory.Money, "appStoreProductId", "com.hog.gems10", "packageContents", Game.Values(Gems, 10));
    }

    /// <summary>Presses the card's buy button and runs frames until the purchase flow hides the lock panel again.</summary>
    static void Buy(ShopItemRendererComponent card, int seconds = 1)
    {
        bool done = false;
        // done is local to each call, and the listener is removed after the wait, so a later Buy
        // never sees an earlier call's signal.
        Callback hidden = () => done = true;
        Signals.Get<HideLockPanelSignal>().AddListener(hidden);
        EventSystem.SendClick(card.Get<IconButton>("iconButton").gameObject);
        // Fails the test if the lock panel is not hidden within the given seconds; the paying
        // store run passes 10.
        Assert.True(Game.Wait(() => done, seconds));
        Signals.Get<HideLockPanelSignal>().RemoveListener(hidden);
    }

    [Fact]
    public void GuestIsAskedToSignInBeforeRealMoneyPurchase()
    {
        Game.Boot();
        GemsForMoney();
        // As a guest, the click should open the sign-in confirmation instead of reaching the
        // store.
        ModelManager.Instance.Player.AuthenticationProvider = AuthenticationProvider.Guest;
        HogIAPManager.Instance.Initialize();
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Money);
        // Registers the popup screen so UIManager has a ConfirmationPopup to open.
        var popup = ScreenKit.Screen<ConfirmationPopupController>("ConfirmationPopup");
        bool locked = false;
        Signals.Get<ShowLockPanelSignal>().AddListener(text => locked = true);

        EventSystem.SendClick(Card(shop).Get<IconButton>("iconButton").gameObject);
        Assert.Equal("ConfirmationPopup", UIManager.Instance.CurrentDialog.ScreenId);
        Assert.Equal("ui.shop.facebook.notconnected", popup.Get<ConfirmationPopupProperties>("properties").MessageLocaId);
        // The lock panel never showed, so the purchase flow did not start.
        Assert.False(locked);
        Assert.False(ModelManager.Instance.Player.HasItem(Gems));
    }

    [Fact]
    public void SignedInRealMoneyPurchaseStaysUnpaid()
    {
        using (var server = new Game.Server())
        {
            Game.Boot(server: server);
            GemsForMoney();
            HogIAPManager.Instance.Initialize();
            // Gives FB a test account so the login succeeds; the wait needs both the network login
            // and the Facebook provider on the player.
            FB.TestAccount = new AccessToken("fb-token", "fb-user");
            FacebookManager.Instance.Login(false);
            Assert.True(Game.Wait(() => NetworkLayerManager.Instance.Login == LoginStatus.Succeded
                && ModelManager.Instance.Player.AuthenticationProvider == AuthenticationProvider.Facebook));
            var card = Card(OpenShop(ShopCategory.Money, ShopCategory.Money));
            // The card title shows the pack's product id.
            Assert.Equal(card.CurrentShopItemPack.AppStoreProductId, card.Get<Text>("optionalTitleText").text);

            // The first Buy runs with the test store not paying; the second lets it pay and waits
            // up to 10 seconds, and neither gives gems.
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
        // Token is item id 60: it is the AdToken, the pack's tokenToDeduce, and the storefront
        // restriction's nonPayingUserItem.
        const int Token = 60;
        Game.Boot();
        Pack(22, "gems_for_ad", ShopCategory.Money, "isVideoAdPack", true, "tokenToDeduce", Token, "packageContents", Game.Values(Gems, 2));
        Game.Item<AdToken>(Token, "storefront_token", "placementId", "rewardedVideo", "cap", 5f);
        ConfigManager.Instance.AdConfig.Get<System.Collections.Generic.List<AdRestrictionConfigEntry>>("restrictions")
            .Add(new AdRestrictionConfigEntry().Set("feature", AdFeature.Storefront).Set("nonPayingUserItem", Token));
        // The player holds one token, which the ad purchase uses up.
        Game.Credit(Token, 1);
        var card = Card(OpenShop(ShopCategory.Money, ShopCategory.Money));
        var player = ModelManager.Instance.Player;

        // No ad is ready yet, so 100 frames pass without gems.
        card.HandleVideoAdPurchaseAttempt();
        EngineLoop.Run(() => false, 1f / 30f, 100);
        Assert.False(player.HasItem(Gems));

        // With an ad ready, the next attempt can finish, giving 2 gems and taking the token.
        Advertisement.TestAdReady = true;
        bool bought = false;
        Signals.Get<ShopPurchaseSignal>().AddListener(pack => bought = true);
        card.HandleVideoAdPurchaseAttempt();
        Assert.True(EngineLoop.Run(() => bought));
        Assert.Equal(2, player.GetItemValue(Gems));
        Assert.False(player.HasItem(Token));
    }

    [Fact]
    public void TooExpensivePackOpensTheCurrencyTab()
    {
        Game.Boot();
        // A price of 500 is above the 100 coins the player starts with.
        Pack(20, "gems_for_many_coins", ShopCategory.Money, "currency", CurrencyType.SoftCurrency, "price", 500, "packageContents", Game.Values(Gems, 30));
        var shop = OpenShop(ShopCategory.Money, ShopCategory.Coins, ShopCategory.Money);
        var tabs = shop.GetComponent<DialogTabControlsComponent>();
        // Money is tab 1, since the tabs were built as Coins, Money.
        Assert.Equal(1, tabs.SelectedId);

        EventSystem.SendClick(Card(shop).Get<IconButton>("iconButton").gameObject);
        // 60 frames of 1/30 s, two seconds, for the shop to switch to the Coins tab at index 0.
        EngineLoop.Run(() => false, 1f / 30f, 60);
        Assert.Equal(0, tabs.SelectedId);
        Assert.Equal(100, ModelManager.Instance.Player.GetItemValue(Coins));
        Assert.False(ModelManager.Instance.Player.HasItem(Gems));
    }

    [Fact]
    public void OwnedCurrencyPackIsUsedFromTheShop()
    {
        const int Energy = Game.Energy, EnergyPack = 70;
        Game.Boot();
        // Item 70 is a currency pack worth 20 energy.
        Game.Item<CurrencyPack>(EnergyPack, "energy_pack", "CurrencyType", CurrencyType.Energy, "PackQuantity", 20);
        Pack(23, "energy_pack_for_coins", ShopCategory.Energy, "currency", CurrencyType.SoftCurrency, "price", 10, "packageContents", Game.Values(EnergyPack, 1));
        // Owning one pack makes the Energy tab list exactly one inventory item, which Single
        // requires.
        Game.Credit(EnergyPack, 1);
        var shop = OpenShop(ShopCategory.Energy, ShopCategory.Energy);
        var item = shop.GetComponentsInChildren<ShopInventoryItemRendererComponent>().Single();
        Assert.Equal("1", item.ShopInventoryItemAmountText.text);

        EventSystem.SendClick(item.ShopInventoryItemUseButton.gameObject);
        Assert.True(EngineLoop.Run(() => item.ShopInventoryItemAmountText.text == "0"));
        // 70 is the booted energy plus the pack's 20, and the used pack is gone from the
        // inventory.
        Assert.Equal(70, ModelManager.Instance.Player.GetItemValue(Energy));
        Assert.False(ModelManager.Instance.Player.HasItem(EnergyPack));
    }
}

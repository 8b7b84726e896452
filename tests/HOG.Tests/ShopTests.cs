// The shop dialog opened through UIManager shows a tab per category with a card per pack; a card's buy button pays a
// pack with currency (the spend flies to the card, the contents fly out, then ShopManager makes the transaction), a
// real-money pack goes to the store through ShopManager and HogIAPManager, and an ad pack waits on a ready ad.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

public class ShopTests
{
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
            .Set("shopCategory", category).Set("shopItemRendererPrefab", card);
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
}

// Energy: a beat played without energy opens the no-energy popup, whose energy pack refills through the flying icons
// onto the resources bar; the refill timer grants energy up to the cap; discounts lower a location's cost.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Energy;
using Zenlevel.HOG.UI.Metagame;

public class EnergyTests
{
    /// <summary>
    /// These are the ids of the energy pack and the timed refill; id 132 is the shop entry that
    /// holds one pack.
    /// </summary>
    const int Pack = 130, Refill = 131;

    /// <summary>The energy refill started by the timed rewards as at start, and an energy pack in the energy shop.</summary>
    static void Start()
    {
        Game.Boot();
        // The refill grants 5 energy each time its 60 s scheduled timer runs out.
        Game.Item<TimedItemPack>(Refill, "energy_refill", "packageContents", Game.Values(Game.Energy, 5), "timerDurationInSec", 60, "timerType", TimerType.Scheduled);
        // The refill is listed as a timed reward and held before TimerManager.Initialize, so its
        // timer is running from the start.
        ConfigManager.Instance.TimedRewards.Set("idsList", new[] { Refill });
        Game.SetValue(Refill, 1);
        TimerManager.Instance.Initialize();
        // Each pack is worth 20 energy.
        Game.Item<CurrencyPack>(Pack, "energy_pack", "CurrencyType", CurrencyType.Energy, "PackQuantity", 20);
        Game.Item<ShopItemPack>(132, "shop_energy_pack", "shopCategory", ShopCategory.Energy, "packageContents", Game.Values(Pack, 1));
    }

    [Fact]
    public void PlayingWithoutEnergyOpensThePopupAndAPackRefills()
    {
        Start();
        // With no energy and one pack held, the beat cannot be paid for, and the popup's use
        // button has a pack to spend.
        Game.SetValue(Game.Energy, 0);
        Game.SetValue(Pack, 1);
        var bar = ScreenKit.Screen<ResourcesBarPanelController>("PanelResources", b =>
        {
            b.gameObject.AddComponent<CanvasGroup>();
            b.Get<ResourcesBarComponent>("resourcesBarPrefab").gameObject.AddComponent<UIRegistryComponent>();
            // The bar is pointed at the same refill pack as the popup.
            b.Set("timedItemPackId", Refill);
        });
        UIManager.Instance.ShowPanel("PanelResources");
        var popup = ScreenKit.Screen<NoEnergyPopupController>("NoEnergyPopup", p => p.Set("timedItemPackId", Refill));
        var tile = StoryMapTests.Tile(StoryMapTests.Map(), 0);

        tile.ClickStorybeat();
        Assert.True(popup.IsVisible);
        // The condition is always false, so all 30 steps of 0.05 s run, 1.5 s in all, before the
        // countdown is read.
        EngineLoop.Run(() => false, 0.05f, 30);
        // StartsWith leaves the countdown's last digit unchecked.
        Assert.StartsWith("03:19:5", popup.Get<Text>("countdownText").text);

        // This presses the use button of the first shop entry the popup lists, the energy pack.
        popup.Get<List<ShopInventoryItemRendererComponent>>("shopInventoryItemRenderers")[0].ShopInventoryItemUseButton.onClick.Invoke();
        // Up to 200 steps of 0.05 s are allowed for the popup to close after the refill.
        EngineLoop.Run(() => !popup.IsVisible, 0.05f, 200);

        Assert.False(popup.IsVisible);
        // 0 + 20 from the pack gives 20; the pack count falls to 0, and the bar shows 20 against
        // the cap of 200.
        Assert.Equal(20, Game.Value(Game.Energy));
        Assert.Equal(0, Game.Value(Pack));
        Assert.Equal("20/200", bar.Get<List<ResourcesBarComponent>>("resourcesBars")[0].Get<Text>("label").text);
    }

    [Fact]
    public void RefillTimerGrantsEnergyUpToTheCap()
    {
        Start();
        Game.SetValue(Game.Energy, 190);
        // After 62 steps of 1 s the 60 s timer has fired once: 190 + 5 = 195.
        EngineLoop.Run(() => false, 1f, 62);
        Assert.Equal(195, Game.Value(Game.Energy));

        Game.SetValue(Game.Energy, 197);
        // From 197 a grant of 5 would give 202, so the value stops at the cap of 200.
        EngineLoop.Run(() => false, 1f, 60);
        Assert.Equal(200, Game.Value(Game.Energy));
        // Another 60 s at the cap adds nothing.
        EngineLoop.Run(() => false, 1f, 60);
        Assert.Equal(200, Game.Value(Game.Energy));
    }

    [Fact]
    public void BestDiscountHeldLowersTheLocationCost()
    {
        Game.Boot();
        var entries = new ReorderableListEnergyDiscount();
        // There are two coin discounts: 0.75 from 50 coins and 0.1 from 1000 coins.
        entries.Items.Add(new EnergyDiscountEntry().Set("item", Game.Coins).Set("quantity", 50).Set("multiplier", 0.75f));
        entries.Items.Add(new EnergyDiscountEntry().Set("item", Game.Coins).Set("quantity", 1000).Set("multiplier", 0.1f));
        var discount = ScriptableObject.CreateInstance<EnergyDiscountConfiguration>().Set("location", Game.Location1).Set("discounts", entries);
        ConfigManager.Instance.EnergyConfig.Set("discounts", new List<EnergyDiscountConfiguration> { discount });
        // 100 coins reach the 50-coin entry but not the 1000-coin one.
        Game.SetValue(Game.Coins, 100);
        Game.SetValue(Game.Energy, 8);

        // The cost comes out at 8, equal to the energy held, so paying it uses all of it and
        // leaves too little for another play.
        Assert.Equal(8, EnergyManager.Instance.GetLocationEnergyCost(Game.Location1));
        Assert.True(EnergyManager.Instance.PayLocationEnergyCost(Game.Location1));
        Assert.Equal(0, Game.Value(Game.Energy));
        Assert.False(EnergyManager.Instance.HasEnoughEnergy(Game.Location1));
    }
}

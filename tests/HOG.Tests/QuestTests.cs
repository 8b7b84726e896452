// A character's quest becomes available once its requirement is owned (badged new), turns active when its details
// open, gets its loot dropped by QuestObserver in a hidden-object round started from the loot row, turns claimable
// (badged unclaimed), and the claim in the details dialog pays its reward and trust, the trust level reached showing
// the trust popup and granting its pack.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Source.Zenlevel.HOG.TrustSystem;
using Source.Zenlevel.HOG.UI.Component;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

/// <summary>
/// Follows a character's quest through its states using items added by BootWithAlice: Alice, her
/// necklace quest, its loot and two trust levels. Details builds the quest details dialog with a
/// loot row prefab and a trust slider, and Badge reads the notification type the manager holds for
/// an id. The main test moves the quest from unlocked through active and completed to claimed. It
/// plays the game mode's part through StartGameModeSignal and GameModeStartedSignal, then checks
/// reward, trust level popup and pack. Other tests cover flying elements steered without a tween,
/// the pools QuestManager rebuilds from stored states, and a claim at the top trust level.
/// </summary>
public class QuestTests
{
    /// <summary>
    /// Ids 30 to 50 are free ids for the test items; the others are taken from Game.
    /// </summary>
    const int Coins = Game.Coins, Gems = Game.Gems, Location1 = Game.Location1, Alice = 30, AliceQuest = 40, Necklace = 41, AliceLevel1 = 50;

    /// <summary>The game started, and Alice, her necklace quest, its loot and her first trust level added to its data.</summary>
    static void BootWithAlice()
    {
        Game.Boot();
        var levels = new TrustLevelList();
        // Level thresholds are 10 and 30 trust. The quest's 10 trust reaches exactly the first
        // level, and 30 is the highest.
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 10, Reward = AliceLevel1 });
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 30, Reward = AliceLevel1 + 1 });
        Game.Item<Character>(Alice, "alice", "quests", new[] { AliceQuest }, "unlockedBy", -1, "trustLevelList", levels);
        // The quest unlocks on Location1, asks for one necklace, and rewards 25 coins and 10 of
        // Alice's item, which holds her trust.
        Game.Item<Quest>(AliceQuest, "alice_necklace", "unlockRequirements", Game.Values(Location1, -1),
            "lootItems", Game.Values(Necklace, 1), "rewards", Game.Values(Coins, 25, Alice, 10), "hogGameMode", HOGGameModeType.Classic);
        Game.Item<Loot>(Necklace, "necklace", "locations", new[] { Location1 }, "dropRate", new float[3]);
        // Reaching trust level 1 grants a pack of 5 gems.
        Game.Item<TrustLevel>(AliceLevel1, "alice_trust_1", "characterId", Alice, "packageContents", Game.Values(Gems, 5));
    }

    static QuestDetailsDialogController Details()
    {
        // The row prefab is kept under ScreenKit.Prefabs and carries a UIRegistryComponent, as the
        // dialog's list rows would.
        var lootRow = ScreenKit.UI<LootItemComponent>("LootRow", ScreenKit.Prefabs).Wire();
        lootRow.gameObject.AddComponent<UIRegistryComponent>();
        var details = ScreenKit.Screen<QuestDetailsDialogController>("QuestDetailsDialog", d => d.Set("lootItemPrefab", lootRow)
            .Set("trustSlider", ScreenKit.UI<Image>("Trust", d).gameObject.AddComponent<ImageFillAnimator>()));
        // The claim button is wired to Collect here, where a prefab would hold that listener.
        details.Get<Button>("claimButton").onClick.AddListener(details.Collect);
        return details;
    }

    static NotificationType Badge(int id)
    {
        return NotificationManager.Instance.GetNotification(id).NotificationType;
    }

    [Fact]
    public void QuestGoesFromAvailableToClaimedWithRewardAndTrust()
    {
        BootWithAlice();
        QuestManager.Instance.Initialize();
        TrustManager.Instance.Initialize();
        ScreenKit.FlyingElements();
        var row = ScreenKit.UI<QuestComponent>("QuestRow", ScreenKit.Prefabs).Wire();
        row.gameObject.AddComponent<UIRegistryComponent>();
        var list = ScreenKit.Screen<QuestListDialogController>("QuestListDialog", l => l.Set("listItemPrefab", row));
        var details = Details();
        var popup = ScreenKit.Screen<TrustPopupController>("TrustPopup");
        // Until Location1 is owned, the character has no quests to show.
        Assert.Empty(QuestManager.Instance.GetQuestsByCharacter(Alice));

        // Owning Location1 meets the requirement, so the quest unlocks and is badged New.
        Game.Credit(Location1, 1);
        var necklace = QuestManager.Instance.GetQuestsByCharacter(Alice).Single();
        Assert.True(necklace.HasStateActive(QuestState.Unlocked));
        Assert.Equal(NotificationType.New, Badge(AliceQuest));

        UIManager.Instance.OpenDialog("QuestListDialog");
        var shownRow = list.GetComponentsInChildren<QuestComponent>().Single();
        // Opening the quest from its list row makes it Active and clears the badge.
        EventSystem.SendClick(shownRow.OpenButton.gameObject);
        Assert.True(necklace.HasStateActive(QuestState.Active));
        Assert.Equal(NotificationType.None, Badge(AliceQuest));

        // The loot row starts a round in the quest's location, where the game mode hides the loot under an object.
        var hidden = new GameObject("Vase").AddComponent<HiddenObject>();
        bool started = false;
        // Answers the start request as the game mode would: it puts the vase into the session's
        // hidden objects, reports the mode started and notes that it ran.
        Callback<GameModeType, IGameModeStartupData> gameMode = (mode, data) =>
        {
            ((HOGameModeData)data).HiddenObjects = new[] { hidden }.ToList();
            Signals.Get<GameModeStartedSignal>().Dispatch(mode, data);
            started = true;
        };
        Signals.Get<StartGameModeSignal>().AddListener(gameMode);
        EventSystem.SendClick(details.GetComponentInChildren<LootItemComponent>().Get<Button>("button").gameObject);
        Assert.True(EngineLoop.Run(() => started));
        // The listener is removed so later starts are not answered with the vase.
        Signals.Get<StartGameModeSignal>().RemoveListener(gameMode);
        Loot found = null;
        Signals.Get<LootFoundSignal>().AddListener((obj, loot) => found = loot);
        // Finding the vase must yield the necklace through LootFoundSignal.
        Signals.Get<ObjectFoundSignal>().Dispatch(hidden);
        Assert.Equal(Necklace, found.Id);
        // Ending the session with both flags true completes the quest.
        Signals.Get<EndGameSessionSignal>().Dispatch(true, true);
        Assert.True(necklace.HasStateActive(QuestState.Completed));

        // Reopening the details of a completed quest makes it Claimable and badges it Unclaimed.
        QuestListDialogController.OpenQuestDialog(necklace, necklace.Character);
        Assert.True(necklace.HasStateActive(QuestState.Claimable));
        Assert.Equal(NotificationType.Unclaimed, Badge(AliceQuest));
        EventSystem.SendClick(details.Get<Button>("claimButton").gameObject);
        // The claim adds 10 trust, which meets the level-1 threshold of 10, so the trust popup
        // shows level "1".
        Assert.True(EngineLoop.Run(() => popup.gameObject.activeSelf));
        Assert.Equal("1", popup.Get<Text>("trustLevelLabel").text);
        // Collecting the popup's rewards grants the level's 5 gems.
        popup.CollectRewards();

        var player = ModelManager.Instance.Player;
        Assert.True(necklace.HasStateActive(QuestState.Claimed));
        Assert.Equal(NotificationType.None, Badge(AliceQuest));
        // The necklace is spent on the claim. 125 coins is the 25 reward on top of the booted
        // profile's 100, the same total the top-trust test reaches.
        Assert.Equal(0, player.GetItemValue(Necklace));
        Assert.Equal(125, player.GetItemValue(Coins));
        Assert.Equal(10, player.GetItemValue(Alice));
        Assert.Equal(5, player.GetItemValue(Gems));
    }

    [Fact]
    public void ElementSteeredWithoutTweenReportsItsEndOnce()
    {
        Game.Boot();
        ScreenKit.FlyingElements();
        // The same rect is used as origin and destination, so the element starts where it must
        // arrive.
        var place = ScreenKit.UI<RectTransform>("Place", UIManager.Instance.MainCanvas);
        int finished = 0;

        // A Lifetime of -1 steers the element every frame instead of tweening it; it starts on its place, so it arrives at
        // once and the place is pinged.
        Signals.Get<AnimateFlyingElementSignal>().Dispatch(new FlyingElementVO { Origin = place, Destination = place, Lifetime = -1,
            PingWhenFinished = true, ElementFinishedAnimating = vo => finished++ });
        // All 300 frames always run, so a count of exactly 1 proves the end is reported once and
        // not on every frame.
        EngineLoop.Run(() => false, 1f / 60f, 300);
        Assert.Equal(1, finished);

        // A destination id that is not registered falls back to the origin.
        Signals.Get<AnimateFlyingElementSignal>().Dispatch(new FlyingElementVO { Origin = place, DestinationId = "Nowhere", Lifetime = -1,
            ElementFinishedAnimating = vo => finished++ });
        EngineLoop.Run(() => false, 1f / 60f, 10);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void ClaimedQuestIsRedrawnWhenNoneIsShown()
    {
        const int Bob = 31, Again = 42, Later = 43;
        Game.Boot();
        Game.Item<Character>(Bob, "bob", "quests", new[] { Again, Later }, "unlockedBy", -1);
        // Again may be drawn at random and is stored as Claimed. Later stays locked behind one
        // gem.
        Game.Item<Quest>(Again, "bob_again", "randomDraw", true);
        Game.Item<Quest>(Later, "bob_later", "unlockRequirements", Game.Values(Gems, 1));
        Game.SetValue(Again, (long)QuestState.Claimed);
        QuestManager.Instance.Initialize();

        // With nothing else visible, the claimed random-draw quest is drawn again as Unlocked and
        // leaves the Claimed pool.
        var pool = QuestManager.Instance.GetCharacterPool(Bob);
        var redrawn = pool.GetVisibleQuests().Single();
        Assert.Equal(Again, redrawn.Id);
        Assert.True(redrawn.HasStateActive(QuestState.Unlocked));
        Assert.False(redrawn.HasStateActive(QuestState.Claimed));
        Assert.DoesNotContain(redrawn, pool.Get<System.Collections.Generic.Dictionary<QuestState, System.Collections.Generic.List<Quest>>>("pools")[QuestState.Claimed]);
    }

    [Fact]
    public void StoredStatesAreReconciledIntoOneListEntryEach()
    {
        const int Bob = 31, Open = 42, Shut = 43;
        Game.Boot();
        Game.Item<Character>(Bob, "bob", "quests", new[] { Open, Shut }, "unlockedBy", -1);
        Game.Item<Quest>(Open, "bob_open");
        Game.Item<Quest>(Shut, "bob_shut", "unlockRequirements", Game.Values(Gems, 1));
        // Open has no requirement yet is stored as Locked. Initialize moves it to the Unlocked
        // pool, while Shut stays Locked.
        Game.SetValue(Open, (long)QuestState.Locked);
        QuestManager.Instance.Initialize();

        var pool = QuestManager.Instance.GetCharacterPool(Bob);
        Assert.Equal(Open, pool.GetVisibleQuests().Single().Id);
        // Each quest sits in exactly one pool, the one matching its reconciled state.
        var pools = pool.Get<System.Collections.Generic.Dictionary<QuestState, System.Collections.Generic.List<Quest>>>("pools");
        Assert.Equal(Open, pools[QuestState.Unlocked].Single().Id);
        Assert.Equal(Shut, pools[QuestState.Locked].Single().Id);
    }

    [Fact]
    public void QuestOfACharacterAtTopTrustIsClaimedWithoutLevelUp()
    {
        BootWithAlice();
        // One transaction writes the saved state before the managers initialize: Location1 owned,
        // necklace held, trust at 30 (the top threshold) and the quest Completed.
        var state = new Transaction();
        state.Credits.Add(new TransactionElement(Location1, 1));
        state.Credits.Add(new TransactionElement(Necklace, 1));
        state.Overwrites.Add(new TransactionElement(Alice, 30));
        state.Overwrites.Add(new TransactionElement(AliceQuest, (long)QuestState.Completed));
        TransactionManager.Instance.AttemptTransaction(state);
        QuestManager.Instance.Initialize();
        TrustManager.Instance.Initialize();
        ScreenKit.FlyingElements();
        var details = Details();
        var popup = ScreenKit.Screen<TrustPopupController>("TrustPopup");
        var necklace = QuestManager.Instance.GetQuestsByCharacter(Alice).Single();

        // Opening the details makes the completed quest claimable, as in the main test.
        QuestListDialogController.OpenQuestDialog(necklace, necklace.Character);
        EventSystem.SendClick(details.Get<Button>("claimButton").gameObject);
        Assert.True(EngineLoop.Run(() => necklace.HasStateActive(QuestState.Claimed)));
        // No new level is reached, so the trust popup never shows.
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(125, ModelManager.Instance.Player.GetItemValue(Coins));
        // Coins still get the 25 reward (100 + 25 = 125), but trust stays at 30 instead of 30 + 10
        // = 40.
        Assert.Equal(30, ModelManager.Instance.Player.GetItemValue(Alice));
    }
}

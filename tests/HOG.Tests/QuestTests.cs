// A character's quest becomes available once its requirement is owned (badged new), turns active when its details
// open, gets its loot dropped by QuestObserver in a hidden-object round started from the loot row, turns claimable
// (badged unclaimed), and the claim in the details dialog pays its reward and trust, the trust level reached showing
// the trust popup and granting its pack.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Source.Zenlevel.HOG.Quests;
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

public class QuestTests : System.IDisposable
{
    /// <summary>The game's listeners go with the test, so no later test hears them.</summary>
    public void Dispose() { TestKit.Reset(); }

    const int Coins = 4, Gems = 5, Location1 = 3, Alice = 30, AliceQuest = 40, Necklace = 41, AliceLevel1 = 50;

    static Item[] Items()
    {
        var levels = new TrustLevelList();
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 10, Reward = AliceLevel1 });
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 30, Reward = AliceLevel1 + 1 });
        return new Item[]
        {
            Boot.Item<Character>(Alice, "alice", "quests", new[] { AliceQuest }, "unlockedBy", -1, "trustLevelList", levels),
            Boot.Item<Quest>(AliceQuest, "alice_necklace", "unlockRequirements", Boot.Values(Location1, -1),
                "lootItems", Boot.Values(Necklace, 1), "rewards", Boot.Values(Coins, 25, Alice, 10),
                "hogGameMode", HOGGameModeType.Classic),
            Boot.Item<Loot>(Necklace, "necklace", "locations", new[] { Location1 }, "dropRate", new float[3]),
            Boot.Item<TrustLevel>(AliceLevel1, "alice_trust_1", "characterId", Alice, "packageContents", Boot.Values(Gems, 5)),
        };
    }

    /// <summary>A dialog prefab as the UI loader registers it.</summary>
    static T Dialog<T>(string id) where T : Component
    {
        var rect = Boot.UI<RectTransform>(id);
        rect.gameObject.SetActive(false);
        var dialog = rect.gameObject.AddComponent<T>().Wire();
        UIManager.Instance.RegisterScreen(id, (IUIScreenController)dialog, rect);
        return dialog;
    }

    static QuestDetailsDialogController Details(Transform prefabs)
    {
        var lootRow = Boot.UI<LootItemComponent>("LootRow", prefabs).Wire();
        lootRow.gameObject.AddComponent<UIRegistryComponent>();
        var details = Dialog<QuestDetailsDialogController>("QuestDetailsDialog").Set("lootItemPrefab", lootRow);
        details.Set("trustSlider", Boot.UI<Image>("Trust", details).gameObject.AddComponent<ImageFillAnimator>());
        var claim = details.Get<Button>("claimButton");
        claim.onClick.AddListener(details.Collect);
        return details;
    }

    static NotificationType Badge(int id)
    {
        return NotificationManager.Instance.GetNotification(id).NotificationType;
    }

    [Fact]
    public void QuestGoesFromAvailableToClaimedWithRewardAndTrust()
    {
        Boot.Game(Items());
        var managers = new GameObject("Managers");
        managers.AddComponent<QuestNotificationRelay>();
        managers.AddComponent<GameSessionController>();
        QuestManager.Instance.Initialize();
        TrustManager.Instance.Initialize();
        var prefabs = Boot.Canvas();
        var row = Boot.UI<QuestComponent>("QuestRow", prefabs).Wire();
        row.gameObject.AddComponent<UIRegistryComponent>();
        var list = Dialog<QuestListDialogController>("QuestListDialog").Set("listItemPrefab", row);
        var details = Details(prefabs);
        var popup = Dialog<TrustPopupController>("TrustPopup").Set("templateReward", Boot.UI<TrustRewardComponent>("Reward", prefabs).Wire());
        Assert.Empty(QuestManager.Instance.GetQuestsByCharacter(Alice));

        var location = new Transaction();
        location.Credits.Add(new TransactionElement(Location1, 1));
        TransactionManager.Instance.AttemptTransaction(location);
        var necklace = QuestManager.Instance.GetQuestsByCharacter(Alice).Single();
        Assert.True(necklace.HasStateActive(QuestState.Unlocked));
        Assert.Equal(NotificationType.New, Badge(AliceQuest));

        UIManager.Instance.OpenDialog("QuestListDialog");
        var shownRow = list.GetComponentsInChildren<QuestComponent>().Single();
        EventSystem.SendClick(shownRow.OpenButton.gameObject);
        Assert.True(necklace.HasStateActive(QuestState.Active));
        Assert.Equal(NotificationType.None, Badge(AliceQuest));

        // The loot row starts a round in the quest's location, where the game mode hides the loot under an object.
        var hidden = new GameObject("Vase").AddComponent<HiddenObject>();
        bool started = false;
        Callback<GameModeType, IGameModeStartupData> gameMode = (mode, data) =>
        {
            ((HOGameModeData)data).HiddenObjects = new[] { hidden }.ToList();
            Signals.Get<GameModeStartedSignal>().Dispatch(mode, data);
            started = true;
        };
        Signals.Get<StartGameModeSignal>().AddListener(gameMode);
        EventSystem.SendClick(details.GetComponentInChildren<LootItemComponent>().Get<Button>("button").gameObject);
        Assert.True(Boot.Frames(() => started));
        Signals.Get<StartGameModeSignal>().RemoveListener(gameMode);
        Loot found = null;
        Signals.Get<LootFoundSignal>().AddListener((obj, loot) => found = loot);
        Signals.Get<ObjectFoundSignal>().Dispatch(hidden);
        Assert.Equal(Necklace, found.Id);
        Signals.Get<EndGameSessionSignal>().Dispatch(true, true);
        Assert.True(necklace.HasStateActive(QuestState.Completed));

        QuestListDialogController.OpenQuestDialog(necklace, necklace.Character);
        Assert.True(necklace.HasStateActive(QuestState.Claimable));
        Assert.Equal(NotificationType.Unclaimed, Badge(AliceQuest));
        EventSystem.SendClick(details.Get<Button>("claimButton").gameObject);
        Assert.True(Boot.Frames(() => popup.gameObject.activeSelf));
        Assert.Equal("1", popup.Get<Text>("trustLevelLabel").text);
        popup.CollectRewards();

        var player = ModelManager.Instance.Player;
        Assert.True(necklace.HasStateActive(QuestState.Claimed));
        Assert.Equal(NotificationType.None, Badge(AliceQuest));
        Assert.Equal(0, player.GetItemValue(Necklace));
        Assert.Equal(125, player.GetItemValue(Coins));
        Assert.Equal(10, player.GetItemValue(Alice));
        Assert.Equal(5, player.GetItemValue(Gems));
    }

    [Fact]
    public void ClaimedQuestIsRedrawnWhenNoneIsShown()
    {
        const int Bob = 31, Again = 42, Later = 43;
        Boot.Game(Boot.Item<Character>(Bob, "bob", "quests", new[] { Again, Later }, "unlockedBy", -1),
            Boot.Item<Quest>(Again, "bob_again", "randomDraw", true),
            Boot.Item<Quest>(Later, "bob_later", "unlockRequirements", Boot.Values(Gems, 1)));
        var claimed = new Transaction();
        claimed.Overwrites.Add(new TransactionElement(Again, (long)QuestState.Claimed));
        TransactionManager.Instance.AttemptTransaction(claimed);
        QuestManager.Instance.Initialize();

        var pool = QuestManager.Instance.GetCharacterPool(Bob);
        var redrawn = pool.GetVisibleQuests().Single();
        Assert.Equal(Again, redrawn.Id);
        Assert.True(redrawn.HasStateActive(QuestState.Unlocked));
        Assert.False(redrawn.HasStateActive(QuestState.Claimed));
        Assert.DoesNotContain(redrawn, pool.Get<System.Collections.Generic.Dictionary<QuestState, System.Collections.Generic.List<Quest>>>("pools")[QuestState.Claimed]);
    }

    [Fact]
    public void QuestOfACharacterAtTopTrustIsClaimedWithoutLevelUp()
    {
        Boot.Game(Items());
        var state = new Transaction();
        state.Credits.Add(new TransactionElement(Location1, 1));
        state.Credits.Add(new TransactionElement(Necklace, 1));
        state.Overwrites.Add(new TransactionElement(Alice, 30));
        state.Overwrites.Add(new TransactionElement(AliceQuest, (long)QuestState.Completed));
        TransactionManager.Instance.AttemptTransaction(state);
        QuestManager.Instance.Initialize();
        TrustManager.Instance.Initialize();
        var details = Details(Boot.Canvas());
        var popup = Dialog<TrustPopupController>("TrustPopup");
        var necklace = QuestManager.Instance.GetQuestsByCharacter(Alice).Single();

        QuestListDialogController.OpenQuestDialog(necklace, necklace.Character);
        EventSystem.SendClick(details.Get<Button>("claimButton").gameObject);
        Assert.True(Boot.Frames(() => necklace.HasStateActive(QuestState.Claimed)));
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(125, ModelManager.Instance.Player.GetItemValue(Coins));
        Assert.Equal(30, ModelManager.Instance.Player.GetItemValue(Alice));
    }
}

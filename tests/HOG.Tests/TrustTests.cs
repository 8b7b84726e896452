// Trust given to a character reaches its trust levels: TrustManager grants each level's pack once, starts the level's
// reward dialogue from the CDN and keeps trust at the top level; the character dialog's details show the next level.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Source.Zenlevel.HOG.TrustSystem;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

public class TrustTests : System.IDisposable
{
    /// <summary>The game's listeners go with the test, so no later test hears them.</summary>
    public void Dispose() { TestKit.Reset(); }

    const int Coins = 4, Gems = 5, Alice = 30, Level1 = 50, Level2 = 51;

    static Item[] Items(string dialogue = null)
    {
        var levels = new TrustLevelList();
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 10, Reward = Level1, RewardDialogueFSM = dialogue });
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 30, Reward = Level2 });
        return new Item[]
        {
            Boot.Item<Character>(Alice, "alice", "unlockedBy", -1, "trustLevelList", levels),
            Boot.Item<TrustLevel>(Level1, "alice_trust_1", "characterId", Alice, "packageContents", Boot.Values(Gems, 5)),
            Boot.Item<TrustLevel>(Level2, "alice_trust_2", "characterId", Alice, "packageContents", Boot.Values(Coins, 10)),
        };
    }

    static void GiveTrust(int amount)
    {
        var trust = new Transaction();
        trust.Credits.Add(new TransactionElement(Alice, amount));
        TransactionManager.Instance.AttemptTransaction(trust);
    }

    /// <summary>A CDN folder holding the level's reward dialogue, a state machine prefab, for the bundle manager.</summary>
    static void DialogueOnCdn()
    {
        string cdn = Path.Combine(Application.persistentDataPath, "cdn"), android = Path.Combine(cdn, "Android");
        Directory.CreateDirectory(android);
        File.WriteAllText(Path.Combine(android, "uber_manifest"), @"{ ""assets"": { ""UberRemoteManifest"": {
            ""type"": ""Zenlevel.AssetBundle.AssetBundleUberManifest"", ""fields"": { ""assetName"": [""alice_trust_1""], ""assetBundle"": [""dialogues""],
            ""manifests"": [{ ""fullName"": ""dialogues"", ""name"": ""dialogues"", ""hash"": ""00000000000000000000000000000001"" }] } } } }");
        File.WriteAllText(Path.Combine(android, "dialogues"), @"{ ""assets"": { ""alice_trust_1"": { ""type"": ""UnityEngine.GameObject"", ""components"": [
            { ""type"": ""PlayMakerFSM"", ""enabled"": false, ""fields"": { ""fsm"": { ""StartState"": ""Talk"", ""States"": [{ ""Name"": ""Talk"" }] } } },
            { ""type"": ""Zenlevel.HOG.StateMachine.StateMachineComponent"" } ] } } }");
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Data", "Bundles", "streaming");
        AssetBundleLoader.GetNetworkReachability = force => NetworkReachability.ReachableViaLocalAreaNetwork;
        var config = ScriptableObject.CreateInstance<AssetBundleConfig>();
        config.Url = new Uri(cdn).AbsoluteUri;
        bool? ready = null;
        AssetBundleManager.Initialize(config, isReady => ready = isReady);
        Assert.True(EngineLoop.Run(() => ready == true, maxFrames: 600));
    }

    [Fact]
    public void TrustLevelReachedGrantsItsPackAndStartsItsDialogue()
    {
        Boot.Game(Items("Assets/Dialogues/alice_trust_1.prefab"));
        DialogueOnCdn();
        TrustManager.Instance.Initialize();
        var player = ModelManager.Instance.Player;

        GiveTrust(15);
        Assert.Equal(5, player.GetItemValue(Gems));
        Assert.Equal(1, player.GetItemValue(Level1));
        Assert.False(player.HasItem(Level2));
        Assert.True(EngineLoop.Run(() => UnityEngine.Object.FindObjectOfType<StateMachineComponent>() != null
            && UnityEngine.Object.FindObjectOfType<PlayMakerFSM>().Fsm.ActiveStateName == "Talk", maxFrames: 600));

        GiveTrust(40);
        Assert.Equal(5, player.GetItemValue(Gems));
        Assert.Equal(110, player.GetItemValue(Coins));
        Assert.Equal(2, player.GetItemValue(Level2));
        Assert.Equal(30, player.GetItemValue(Alice));
    }

    [Fact]
    public void CharacterDetailsShowTheNextLevel()
    {
        Boot.Game(Items());
        TrustManager.Instance.Initialize();
        var entry = new CharacterListEntry().Set("character", Alice);
        ConfigManager.Instance.NarrativeConfig.CharactersConfig.Characters.Items.Add(entry);
        GiveTrust(20);
        var prefabs = Boot.Canvas();
        var rect = Boot.UI<RectTransform>("CharacterDialog");
        rect.gameObject.SetActive(false);
        var scroll = Boot.UI<ScrollRect>("Characters", rect);
        scroll.viewport = Boot.UI<RectTransform>("Viewport", scroll);
        scroll.content = Boot.UI<RectTransform>("Content", scroll.viewport);
        var details = Boot.UI<CharacterDetailsComponent>("Details", rect).Wire()
            .Set("narrativePiece", Boot.UI<NarrativePiece>("Piece", prefabs).Wire()).Set("unlockableNarrativeInfo", Boot.UI<NarrativePiece>("More", prefabs).Wire());
        var dialog = rect.gameObject.AddComponent<CharacterDialogController>().Wire()
            .Set("scrollRectManager", scroll.gameObject.AddComponent<ScrollRectManager>())
            .Set("characterComponent", Boot.UI<CharacterComponent>("Card", prefabs).Wire()).Set("characterDetailsComponent", details);
        UIManager.Instance.RegisterScreen("CharacterDialog", dialog, rect);
        UIManager.Instance.OpenDialog("CharacterDialog");

        var card = scroll.content.GetComponentsInChildren<CharacterComponent>().Single();
        Assert.Equal("1", card.Get<Text>("trustLevelText").text);
        card.OpenCharacter();
        Assert.True(details.gameObject.activeSelf);
        Assert.Equal("20 / 30", details.Get<Text>("requiresTrustText").text);
        Assert.Equal("+ 10", details.Get<Text[]>("rewardTexts")[0].text);
    }
}

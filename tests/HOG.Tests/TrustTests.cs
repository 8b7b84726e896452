// Trust given to a character reaches its trust levels: TrustManager grants each level's pack once, starts the level's
// reward dialogue from the CDN and keeps trust at the top level; the character dialog's details show the next level.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Source.Zenlevel.HOG.TrustSystem;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;

public class TrustTests
{
    /// <summary>
    /// Alice is the character item, and Level1 and Level2 are her trust level items.
    /// </summary>
    const int Coins = Game.Coins, Gems = Game.Gems, Alice = 30, Level1 = 50, Level2 = 51;

    /// <summary>The level's reward dialogue on the CDN: a state machine prefab.</summary>
    const string Dialogue = """
    { "assets": { "alice_trust_1": { "type": "UnityEngine.GameObject", "components": [
      { "type": "PlayMakerFSM", "enabled": false, "fields": { "fsm": { "StartState": "Talk", "States": [ { "Name": "Talk" } ] } } },
      { "type": "Zenlevel.HOG.StateMachine.StateMachineComponent" } ] } } }
    """;

    /// <summary>The game started, with Alice and her two trust levels, the first with its reward dialogue if given.</summary>
    static void Boot(string dialogue = null)
    {
        // The dialogue prefab is placed in the bundle only when a dialogue path is passed in.
        Game.Boot(bundle: dialogue == null ? null : Dialogue);
        var levels = new TrustLevelList();
        // Level 1 needs 10 trust and grants item 50. Level 2 needs 30 trust and grants item 51.
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 10, Reward = Level1, RewardDialogueFSM = dialogue });
        levels.Items.Add(new TrustLevelEntry { TrustRequirement = 30, Reward = Level2 });
        Game.Item<Character>(Alice, "alice", "unlockedBy", -1, "trustLevelList", levels);
        // Level 1's pack gives 5 gems and level 2's gives 10 coins.
        Game.Item<TrustLevel>(Level1, "alice_trust_1", "characterId", Alice, "packageContents", Game.Values(Gems, 5));
        Game.Item<TrustLevel>(Level2, "alice_trust_2", "characterId", Alice, "packageContents", Game.Values(Coins, 10));
        // TrustManager is initialized after the character and level items exist.
        TrustManager.Instance.Initialize();
    }

    [Fact]
    public void TrustLevelReachedGrantsItsPackAndStartsItsDialogue()
    {
        Boot("Assets/Dialogues/alice_trust_1.prefab");
        var player = ModelManager.Instance.Player;

        // Fifteen trust passes level 1's requirement of 10 but not level 2's 30. That grants only
        // the 5-gem pack.
        Game.Credit(Alice, 15);
        Assert.Equal(5, player.GetItemValue(Gems));
        Assert.Equal(1, player.GetItemValue(Level1));
        Assert.False(player.HasItem(Level2));
        // The wait lasts up to 600 frames, until the prefab loaded from the bundle is in the scene
        // and its state machine is in Talk.
        Assert.True(EngineLoop.Run(() => UnityEngine.Object.FindObjectOfType<StateMachineComponent>() != null
            && UnityEngine.Object.FindObjectOfType<PlayMakerFSM>().Fsm.ActiveStateName == "Talk", maxFrames: 600));

        // Trust would reach 55, which passes level 2. Level 2's pack adds 10 coins to make 110,
        // and level 1's gems are not granted a second time. Trust is held at 30, the top level's
        // requirement.
        Game.Credit(Alice, 40);
        Assert.Equal(5, player.GetItemValue(Gems));
        Assert.Equal(110, player.GetItemValue(Coins));
        Assert.Equal(2, player.GetItemValue(Level2));
        Assert.Equal(30, player.GetItemValue(Alice));
    }

    [Fact]
    public void CharacterDetailsShowTheNextLevel()
    {
        Boot();
        var entry = new CharacterListEntry().Set("character", Alice);
        // Adding Alice to the characters config lets the dialog list a card for her.
        ConfigManager.Instance.NarrativeConfig.CharactersConfig.Characters.Items.Add(entry);
        // Twenty trust is enough for level 1, and level 2 at 30 is next.
        Game.Credit(Alice, 20);
        var prefabs = ScreenKit.Prefabs;
        var rect = ScreenKit.UI<RectTransform>("CharacterDialog");
        // The dialog object is kept inactive while its parts and controller are built and wired.
        rect.gameObject.SetActive(false);
        var scroll = ScreenKit.UI<ScrollRect>("Characters", rect);
        scroll.viewport = ScreenKit.UI<RectTransform>("Viewport", scroll);
        scroll.content = ScreenKit.UI<RectTransform>("Content", scroll.viewport);
        var details = ScreenKit.UI<CharacterDetailsComponent>("Details", rect).Wire()
            .Set("narrativePiece", ScreenKit.UI<NarrativePiece>("Piece", prefabs).Wire()).Set("unlockableNarrativeInfo", ScreenKit.UI<NarrativePiece>("More", prefabs).Wire());
        var dialog = rect.gameObject.AddComponent<CharacterDialogController>().Wire()
            .Set("scrollRectManager", scroll.gameObject.AddComponent<ScrollRectManager>())
            .Set("characterComponent", ScreenKit.UI<CharacterComponent>("Card", prefabs).Wire()).Set("characterDetailsComponent", details);
        UIManager.Instance.RegisterScreen("CharacterDialog", dialog, rect);
        UIManager.Instance.OpenDialog("CharacterDialog");

        // The dialog must build exactly one card, the one for Alice.
        var card = scroll.content.GetComponentsInChildren<CharacterComponent>().Single();
        Assert.Equal("1", card.Get<Text>("trustLevelText").text);
        card.OpenCharacter();
        Assert.True(details.gameObject.activeSelf);
        // The text shows current trust against the next level's requirement, 20 of 30.
        Assert.Equal("20 / 30", details.Get<Text>("requiresTrustText").text);
        // The first reward text shows level 2's pack of 10 coins.
        Assert.Equal("+ 10", details.Get<Text[]>("rewardTexts")[0].text);
    }
}

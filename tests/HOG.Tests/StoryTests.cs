// A story beat played from the map: the session loads the beat's state machine and runs it; its actions drive the
// dialogue, the phone chat and a hidden-object round, and its end credits the beat and advances the chapter.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.DialogueSystem.Actions;
using Zenlevel.HOG.DialogueSystem.Transitions;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Markup;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Object = UnityEngine.Object;

/// <summary>
/// The tests boot with Beat written as an extra bundle, start a session the way the story map does,
/// and follow the beat by waiting on the state machine's active state name.
/// </summary>
public class StoryTests
{
    /// <summary>
    /// Both are item ids, and the player's amount of each shows whether a beat advanced the chapter
    /// or credited the location.
    /// </summary>
    const int Chapter = Game.Chapter1, Location = Game.Location1;
    /// <summary>
    /// Type-name prefixes interpolated into the Beat JSON's $type entries.
    /// </summary>
    const string A = "Zenlevel.HOG.StateMachine.Actions.", N = "Zenlevel.HOG.DialogueSystem.Actions.";

    /// <summary>The first beat's state machine and the assets it names, as the editor would save them.</summary>
    static readonly string Beat = $$"""
    { "assets": {
      "Paige": { "type": "Zenlevel.HOG.DialogueSystem.DialogueCharacterConfiguration", "fields": { "characterName": "Paige", "portraits": [ { "expressionKey": "default" } ] } },
      "Sam": { "type": "Zenlevel.HOG.DialogueSystem.DialogueCharacterConfiguration", "fields": { "characterName": "Sam", "portraits": [ { "expressionKey": "default" } ] } },
      "PaigePhone": { "type": "Zenlevel.HOG.DialogueSystem.SMSCharacterConfiguration", "fields": { "characterName": "Paige" } },
      "HalfFade": { "type": "Zenlevel.HOG.DialogueSystem.Transitions.CharacterFadeTransition", "fields": { "alpha": 0.5, "Duration": 0.2 } },
      "FindList": { "type": "Zenlevel.HOG.GameMode.HiddenObjectListConfig", "fields": { "hiddenObjectIds": [ "lamp", "key" ] } },
      "story_chapter1_1": { "type": "UnityEngine.GameObject", "components": [
        { "type": "PlayMakerFSM", "fields": { "fsm": { "StartState": "Load", "States": [
          { "Name": "Load", "Transitions": [ { "FsmEvent": { "Name": "PlayerPressedPlay" }, "ToState": "Talk" } ] },
          { "Name": "Talk", "Actions": [
            { "$type": "{{N}}StartDialogueAction" },
            { "$type": "{{N}}SetCharacterInDialogueAction", "Character": { "$ref": "Paige" }, "IsRightBox": { "Value": true } },
            { "$type": "{{N}}SetCharacterInDialogueAction", "Character": { "$ref": "Sam" } },
            { "$type": "{{A}}PlaySoundOneShotAction", "SoundId": { "Value": "event:/ingame/phone/phone_ring" } } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Card" } ] },
          { "Name": "Card", "Actions": [ { "$type": "{{N}}DisplayDialogueTimeCardAction", "LocalizationKey": "That night", "Duration": 0.3 } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Line1" } ] },
          { "Name": "Line1", "Actions": [
            { "$type": "{{N}}DialogueLineAction", "LocalizationKey": "Where <wait=0.2/>were you?", "CharacterName": "Paige", "CharacterPortrait": "default" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Line2" } ] },
          { "Name": "Line2", "Actions": [
            { "$type": "{{N}}DialogueLineAction", "LocalizationKey": "At the station.", "CharacterName": "Sam", "CharacterPortrait": "default", "InTransition": { "$ref": "HalfFade" } } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "EndTalk" } ] },
          { "Name": "EndTalk", "Actions": [ { "$type": "{{N}}EndDialogueAction" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Call" } ] },
          { "Name": "Call", "Actions": [
            { "$type": "{{N}}StartPhoneChatAction", "SMSCharacter": { "$ref": "PaigePhone" } },
            { "$type": "{{N}}SetPhoneOnlineStatusAction", "status": { "Value": { "r": 0, "g": 1, "b": 0, "a": 1 } } } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Message" } ] },
          { "Name": "Message", "Actions": [ { "$type": "{{N}}PhoneChatLineAction", "LocalizationKey": { "Value": "Find the key!" }, "MessageType": "Received" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "HangUp" } ] },
          { "Name": "HangUp", "Actions": [ { "$type": "{{N}}EndPhoneChatAction" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Notify" } ] },
          { "Name": "Notify", "Actions": [
            { "$type": "{{N}}ScreenFlashAction", "WaitForFinish": true },
            { "$type": "{{A}}DisplayGameNotificationAction", "LocalizationKey": "Find the key", "YieldDuration": 0.5 } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Find" } ] },
          { "Name": "Find", "Actions": [
            { "$type": "{{A}}StartGameModeAction", "GameMode": "HiddenObject", "Objects": { "$ref": "FindList" }, "RequestedObjectSize": 2 },
            { "$type": "{{A}}WaitGameModeEndAction", "GameMode": "HiddenObject" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "End" } ] },
          { "Name": "End", "Actions": [ { "$type": "{{A}}EndGameSessionAction" } ] } ] } } },
        { "type": "Zenlevel.HOG.StateMachine.StateMachineComponent" } ] },
      "story_end": { "type": "UnityEngine.GameObject", "components": [
        { "type": "PlayMakerFSM", "fields": { "fsm": { "StartState": "Load", "States": [
          { "Name": "Load", "Transitions": [ { "FsmEvent": { "Name": "PlayerPressedPlay" }, "ToState": "End" } ] },
          { "Name": "End", "Actions": [ { "$type": "{{A}}EndGameSessionAction" } ] } ] } } },
        { "type": "Zenlevel.HOG.StateMachine.StateMachineComponent" } ] } } }
    """;

    [Fact]
    public void BeatPlaysItsDialoguePhoneAndGameModeThenAdvancesTheChapter()
    {
        // The configs bundle's dialogue speeds are replaced by a single Default entry with
        // startSpeed 0.02, so lines type out at a known speed.
        Game.Boot(bundle: Beat, configs: configs => configs["assets"]["NarrativeConfig"]["fields"]["dialogueSpeeds"] = new JsonArray(new JsonObject { ["type"] = "Default", ["startSpeed"] = 0.02 }));
        // A full-alpha fade becomes both default transition, so boxes without their own transition
        // end at alpha 1; only Sam's line uses HalfFade, which is what the later 0.5 check tells
        // apart.
        var fade = ScriptableObject.CreateInstance<CharacterFadeTransition>().Set("alpha", 1f);
        var dialogue = ScreenKit.Screen<DialoguePanelController>("DialoguePanel", panel =>
        {
            panel.Set("defaultInTransition", fade).Set("defaultOutTransition", fade);
            foreach (var slot in new[] { "leftContentComponent", "centerContentComponent", "rightContentComponent" }) panel.Get<Component>(slot).gameObject.AddComponent<Button>();
            panel.gameObject.AddComponent<CanvasGroup>();
            // The out animation is a fade-out FadeScreenTransition on the same object that just
            // received its CanvasGroup.
            panel.Set("animOut", panel.gameObject.AddComponent<FadeScreenTransition>().Set("fadeOut", true));
        });
        var phone = ScreenKit.Screen<SMSPanelController>("SMSPanel", panel =>
        {
            panel.Set("characterConfiguration", null);
            panel.Get<Component>("notification").Get<Text>("callerLabel").gameObject.AddComponent<LayoutElement>();
        });
        // The chat's scroll content is where the received message bubble is looked up later.
        var chat = phone.Get<ScrollRect>("scrollRect");
        var banner = ScreenKit.Screen<GameNotificationController>("GameNotificationPanel");
        // The banner panel is shown up front so the Notify state's text can be read from its
        // label.
        UIManager.Instance.ShowPanel("GameNotificationPanel");
        // The scene content is built only when the session loads Location1: hidden objects at x =
        // -2, 2 and 0, of which the beat's FindList asks only for lamp and key, leaving cup out.
        LocationScene.Build<HOGameMode>(GameModeType.HiddenObject, root =>
        {
            // The camera sits at z = -10 facing the objects, and Tap projects each object to a
            // screen point through Camera.main.
            var camera = Game.MainCamera().gameObject;
            camera.AddComponent<PostProcessor>();
            camera.AddComponent<GraphicsConfig>();
            foreach (var (id, x) in new[] { ("lamp", -2f), ("key", 2f), ("cup", 0f) }) Game.HiddenObject(id, new Vector3(x, 0, 0), root);
        });

        // Play returns once the start tap is dispatched, and PlayerPressedPlay is the only way out
        // of Load, into Talk.
        var fsm = Play("story_chapter1_1");
        // Paige was placed with IsRightBox true and Sam without it, so Paige's line is read from
        // the right box and Sam's from the left.
        var right = dialogue.Get<DialogueBoxComponent>("rightDialogueBox");
        var left = dialogue.Get<DialogueBoxComponent>("leftDialogueBox");
        // Reaching Line1 means Talk and the 0.3-second Card time card have both finished.
        Assert.True(EngineLoop.Run(() => fsm.Fsm.ActiveStateName == "Line1"));
        Assert.Equal("That night", dialogue.Get<DialogueTimeCardComponent>("dialogueTimeCardComponent").Get<Text>("label").text);
        // The <wait=0.2/> markup pauses the typing but is not displayed, so "Where <wait=0.2/>were
        // you?" shows as "Where were you?".
        Assert.Equal("Where were you?", Line(right));
        Next(right, fsm, "Line2");
        Assert.Equal("At the station.", Line(left));
        // Thirty frames are run before reading the alpha, so HalfFade's 0.2-second fade can settle
        // at 0.5, which is compared to two decimals.
        EngineLoop.Run(() => false, maxFrames: 30);
        Assert.Equal(0.5f, left.CanvasGroup.alpha, 2);
        // Skipping Sam's line runs EndTalk, so the dialogue panel is hidden by the time Call is
        // active.
        Next(left, fsm, "Call");
        Assert.False(dialogue.IsVisible);

        Assert.True(phone.IsVisible);
        // The beat's status colour r 0, g 1, b 0, a 1 equals Color.green.
        Assert.Equal(Color.green, phone.Get<Image>("onlineStatus").color);
        // A click on the phone panel moves the beat from Call to Message.
        EventSystem.SendClick(phone.gameObject);
        Assert.True(EngineLoop.Run(() => fsm.Fsm.ActiveStateName == "Message", maxFrames: 120));
        // Single also asserts that the chat holds exactly one bubble.
        Assert.Equal("Find the key!", chat.content.GetComponentsInChildren<SMSChatBubbleComponent>().Single().Message.text);
        // The second click passes Message, and HangUp closes the phone before Notify starts.
        EventSystem.SendClick(phone.gameObject);
        Assert.True(EngineLoop.Run(() => fsm.Fsm.ActiveStateName == "Notify", maxFrames: 120));
        Assert.False(phone.IsVisible);
        // The banner already shows Notify's text while the flash and the 0.5-second yield run;
        // Find follows within 300 frames.
        Assert.Equal("Find the key", banner.Get<Text>("gameModeLabel").text);
        Assert.True(EngineLoop.Run(() => fsm.Fsm.ActiveStateName == "Find", maxFrames: 300));

        // The mode was asked for two objects from the lamp-and-key list, so exactly those two are
        // current; sorting makes the check independent of their order.
        Assert.Equal(new[] { "key", "lamp" }, LocationScene.Mode.CurrentGameModeData.CurrentObjects.Select(o => o.Id).OrderBy(id => id));
        // ToArray copies the list first, so finding objects during the loop cannot disturb the
        // enumeration.
        foreach (var found in LocationScene.Mode.CurrentGameModeData.CurrentObjects.ToArray()) Game.Tap(found);
        // ended is set by Play's GameSessionEndedSignal listener once End's EndGameSessionAction
        // runs after the round.
        Assert.True(EngineLoop.Run(() => ended.HasValue, maxFrames: 600));
        Assert.True(ended.Value);
        // A successful first play moves the chapter item to 1 and credits the location with the
        // beat score of 300 that Play set.
        Assert.Equal(1, ModelManager.Instance.Player.GetItemValue(Chapter));
        Assert.Equal(300, ModelManager.Instance.Player.GetItemValue(Location));
    }

    [Fact]
    public void PhotoInThePhoneChatEndsItsLineSoTheChatGoesOn()
    {
        Game.Boot();
        // The SMS panel is shown directly, with no beat or chat started.
        ScreenKit.Screen<SMSPanelController>("SMSPanel", panel => panel.Set("characterConfiguration", null));
        UIManager.Instance.ShowPanel("SMSPanel");
        int finished = 0;
        // Only the number of PhoneChatLineFinishedSignal dispatches is counted; the skip argument
        // is ignored.
        Signals.Get<PhoneChatLineFinishedSignal>().AddListener(skip => finished++);

        // A received photo, as a phone chat line with a sprite sends it.
        var photo = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        // The Sprite makes this box a photo message, and the test checks that such a line still
        // reports itself finished.
        Signals.Get<ShowPhoneChatBoxSignal>().Dispatch(new DialogueBoxVO { LocalizationValue = "Look!", MessageType = SMSMessageType.Received, Sprite = photo });
        // This runs 180 frames of 1/60 s, which is three seconds of game time, with no stop
        // condition; after that, exactly one finish must have been reported.
        EngineLoop.Run(() => false, 1f / 60f, 180);
        Assert.Equal(1, finished);
    }

    /// <summary>
    /// A replay leaves both the chapter and the location at 0, while a first play under the
    /// ProgressStoryBeat restriction leaves the chapter at 0 but credits the location with 300.
    /// </summary>
    [Theory]
    [InlineData(true, false, 0, 0)]
    [InlineData(false, true, 0, 300)]
    public void ReplayKeepsTheProgressAndARestrictedBeatCreditsOnlyItsLocation(bool replay, bool restricted, long chapter, long location)
    {
        Game.Boot(bundle: Beat);
        // The restriction is held under the key "ftue" for this session only.
        if (restricted) RestrictionManager.Instance.RestrictFeature(RestrictableFeature.ProgressStoryBeat, "ftue");

        // On the start tap, story_end goes from Load straight to End, so the session ends with no
        // dialogue and no round.
        Play("story_end", replay);
        Assert.True(EngineLoop.Run(() => ended.HasValue, maxFrames: 600));
        Assert.Equal(chapter, ModelManager.Instance.Player.GetItemValue(Chapter));
        Assert.Equal(location, ModelManager.Instance.Player.GetItemValue(Location));
    }

    /// <summary>
    /// This is null until a session ends, then holds the success value that the signal carried;
    /// xUnit makes a new instance per test, so each test starts with it null.
    /// </summary>
    bool? ended;

    /// <summary>Plays the chapter's first beat with the given state machine, as its play button on the story map does, and
    /// taps to start once the beat is loaded.</summary>
    PlayMakerFSM Play(string beatFsm, bool replay = false)
    {
        // The listener is added before the session starts, so an ending during loading still sets
        // ended.
        Signals.Get<GameSessionEndedSignal>().AddListener(success => ended = success);
        ModelManager.Instance.ItemDatabase.TryGetItemById(Chapter, out Chapter chapter);
        // The first beat's score is set to 300, and this becomes the location credit the tests
        // expect.
        var beat = chapter.StoryBeats[0].Set("score", 300);
        // The session names the beat's location and scene and the chapter, with no game mode,
        // story mode on, the given state machine asset and the replay flag.
        Signals.Get<StartGameSessionSignal>().Dispatch(new GameSessionVO(beat.LocationId, beat.SceneName, chapter.Id, GameModeType.None, true, beatFsm, replay));
        PlayMakerFSM fsm = null;
        // fsm is assigned inside the condition, so the instance found sitting in Load within 600
        // frames is the one returned.
        Assert.True(EngineLoop.Run(() => (fsm = Object.FindObjectOfType<PlayMakerFSM>()) != null && fsm.Fsm.ActiveStateName == "Load", maxFrames: 600));
        // The loading screen's tap to start.
        Signals.Get<PlayerStartedGameSignal>().Dispatch();
        return fsm;
    }

    /// <summary>Lets the line type out and returns what the box shows.</summary>
    static string Line(DialogueBoxComponent box)
    {
        // The typewriter's Text holds the line without markup, and its material's _LetterIdToShow
        // counts the letters revealed so far.
        var text = box.Get<MarkupTypewriter>("markupTypewriter").GetComponent<Text>();
        // Typing is complete once the revealed count reaches the text length; for "Where were
        // you?" that is 15.
        Assert.True(EngineLoop.Run(() => text.material.GetFloat("_LetterIdToShow") >= text.text.Length, maxFrames: 120));
        // Two more frames pass before the text is read.
        EngineLoop.Run(() => false, maxFrames: 2);
        return text.text;
    }

    /// <summary>The player's tap on the box ends the typed-out line, and the beat moves on.</summary>
    static void Next(DialogueBoxComponent box, PlayMakerFSM fsm, string state)
    {
        // The wait gives the state machine up to 120 frames to reach the expected next state after
        // the skip.
        box.Skip();
        Assert.True(EngineLoop.Run(() => fsm.Fsm.ActiveStateName == state, maxFrames: 120));
    }
}

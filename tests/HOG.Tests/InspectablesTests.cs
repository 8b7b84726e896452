// Inspectables: the rig under the main camera turns under drags and twists, taps find its hot spots through raycasts, and the overlay follows to the end.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;

public class InspectablesTests
{
    const float Dt = 1f / 60f;

    /// <summary>The state machine of the story beat that holds the inspectable, waiting in its first state.</summary>
    const string Beat = """
    { "assets": { "story_inspect": { "type": "UnityEngine.GameObject", "components": [
      { "type": "PlayMakerFSM", "fields": { "fsm": { "StartState": "Load", "States": [ { "Name": "Load" } ] } } },
      { "type": "Zenlevel.HOG.StateMachine.StateMachineComponent" } ] } } }
    """;

    /// <summary>The overlay panel as its prefab holds it, its buttons calling the panel.</summary>
    static InspectablesOverlayPanelController Overlay()
    {
        // The buttons are wired in code; the snap template gets a Button so its copies can be
        // pressed.
        return ScreenKit.Screen<InspectablesOverlayPanelController>(ScreenIds.InspectablesOverlayPanelId, panel =>
        {
            panel.Get<Image>("hotSpotSnapImageTemplate").gameObject.AddComponent<Button>();
            panel.Get<GameObject>("uvToggle").AddComponent<Toggle>();
            panel.Get<Button>("continueButton").onClick.AddListener(panel.OnContinueButtonPressed);
            panel.Get<Button>("hintButton").onClick.AddListener(panel.OnHintButtonPressed);
        });
    }

    /// <summary>
    /// The BoxCollider lets raycast taps find the hot spot; its texts are the name plus ".text" or
    /// ".early", which the tests read back.
    /// </summary>
    static InspectableHotSpot HotSpot(Transform parent, string name, float x, int sequence)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<InspectableHotSpot>().Set("sequenceNumber", sequence).Set("text", name + ".text").Set("outOfOrderText", name + ".early");
    }

    class Scene
    {
        public InspectablesGameMode Mode;
        public InspectablesOverlayPanelController Panel;
        public InspectableHotSpot Clasp, Engraving;
    }

    /// <summary>Does what StartGameModeAction does with a level's inspectable: a locket with two hot spots, the clasp framed for a snapshot, the engraving opened by an animation.</summary>
    static Scene Start(Action<Scene, InspectablesGameModeData> tune = null)
    {
        // The story beat's session the inspectable is played in, its state machine loaded; then the tap to start.
        Game.Boot(bundle: Beat);
        // The beat name "story_inspect" names the asset defined in Beat.
        Signals.Get<StartGameSessionSignal>().Dispatch(new GameSessionVO(Game.Location1, "Location1", Game.Chapter1, GameModeType.None, true, "story_inspect"));
        // The test waits until Location1 is active and the beat's PlayMakerFSM exists.
        Assert.True(EngineLoop.Run(() => UnityEngine.Object.FindObjectOfType<PlayMakerFSM>() != null && SceneManager.GetActiveScene().name == "Location1", maxFrames: 600));
        Signals.Get<PlayerStartedGameSignal>().Dispatch();
        ScreenKit.Screens(GameModeType.Inspectable, ScreenIds.InspectablesOverlayPanelId);
        new GameObject("GraphicsConfig").AddComponent<GraphicsConfig>();
        Game.Rig();
        // The overlay is built after the rig, and a frame runs before the locket is made.
        var s = new Scene { Panel = Overlay() };
        EngineLoop.Frame(Dt);

        var rig = new GameObject("InspectableRig");
        // The rig is parented to the main camera, and the locket sits 6 units in front of it.
        rig.transform.SetParent(Camera.main.transform, false);
        var locket = new GameObject("Locket");
        // The locket stays inactive until its hot spots and fields, and any changes from tune, are
        // all in place.
        locket.SetActive(false);
        locket.transform.SetParent(rig.transform, false);
        locket.transform.localPosition = new Vector3(0f, 0f, 6f);
        s.Mode = locket.AddComponent<InspectablesGameMode>().Set("gameModeType", GameModeType.Inspectable);
        // The clasp is first in sequence, at x -1.5, framed 5 units out with identity orientation.
        s.Clasp = HotSpot(locket.transform, "Clasp", -1.5f, 1);
        s.Clasp.HasFramedOrientation = true;
        s.Clasp.FramingData = new InspectableHotSpotFramingData { localOrientation = Quaternion.identity, localPos = new Vector3(0f, 0f, 5f), cookieScale = 1f };
        // The engraving is second in sequence, at x 1.5, and opens by setting the animator's
        // "open" parameter before framing.
        s.Engraving = HotSpot(locket.transform, "Engraving", 1.5f, 2);
        s.Engraving.gameObject.AddComponent<InspectableHotSpotAnimationEventDispatcher>();
        s.Engraving.Set("animator", s.Engraving.gameObject.AddComponent<Animator>()).Set("hasPreFramingAnimation", true)
            .Set("preFramingAnimationData", new InspectablesAnimationData { parameterName = "open", animationID = "Engraving" });
        var data = new InspectablesGameModeData { InstructionText = "Find the clues", FadeDurationSecs = 0.5f, DarknessDurationSecs = 0.5f };
        if (tune != null) tune(s, data);
        locket.SetActive(true);
        Signals.Get<StartGameModeSignal>().Dispatch(GameModeType.Inspectable, data);
        // Up to 120 frames, 2 s, are allowed for the locket's scale to reach 1.
        EngineLoop.Run(() => locket.transform.localScale == Vector3.one, Dt, 120);
        return s;
    }

    /// <summary>
    /// The default settle of 90 frames gives each tap 1.5 s of responses.
    /// </summary>
    static void Tap(Vector3 world, int settle = 90)
    {
        Game.Tap(Camera.main.WorldToScreenPoint(world));
        EngineLoop.Run(() => false, Dt, settle);
    }

    /// <summary>Two fingers go down and come up, the second moved to its end point as it lifts.</summary>
    static void Twist(Vector2 end)
    {
        // The two fingers start 200 px apart on the same row.
        InputSimulation.TouchDown(0, new Vector2(540, 360));
        InputSimulation.TouchDown(1, new Vector2(740, 360));
        EngineLoop.Frame(Dt);
        // The second finger moves to its end point, and then both lift in the same frame.
        InputSimulation.TouchMove(1, end);
        InputSimulation.TouchUp(0);
        InputSimulation.TouchUp(1);
        EngineLoop.Run(() => false, Dt, 3);
    }

    static Text Found(Scene s) { return s.Panel.Get<Text>("numHotSpotsFound"); }

    [Fact]
    public void TapsFindEachHotSpotUntilAllAreFound()
    {
        var s = Start();
        bool allFound = false;
        Callback onAll = () => allFound = true;
        Signals.Get<InspectablesAllHotSpotsFound>().AddListener(onAll);
        GameModeEndedVO ended = null;
        Callback<GameModeType, GameModeEndedVO> onEnded = (mode, vo) => ended = vo;
        Signals.Get<GameModeEndedSignal>().AddListener(onEnded);
        Assert.True(s.Panel.gameObject.activeSelf);
        Assert.Equal("0/2", Found(s).text);

        // A drag turns the locket and a two-finger twist rolls it.
        var turn = s.Mode.transform.rotation;
        // A 60 px drag to the right.
        Game.Drag(new Vector2(200, 600), new Vector2(260, 600));
        Assert.NotEqual(turn, s.Mode.transform.rotation);
        turn = s.Mode.transform.rotation;
        // Moving the second finger 100 px up rolls the locket.
        Twist(new Vector2(740, 460));
        Assert.NotEqual(turn, s.Mode.transform.rotation);
        // Fingers put down again turn nothing until they move.
        turn = s.Mode.transform.rotation;
        // The end point equals the start point, so the fingers never move.
        Twist(new Vector2(740, 360));
        Assert.Equal(turn, s.Mode.transform.rotation);

        // The clasp is framed, snapped into the first slot and explained in a pop-up.
        Tap(s.Clasp.transform.position);
        Assert.Equal("1/2", Found(s).text);
        // Framing brings the locket's local rotation back to identity.
        Assert.Equal(Quaternion.identity, s.Mode.transform.localRotation);
        var snaps = s.Panel.Get<GridLayoutGroup>("hotSpotSnapsLayout").GetComponentsInChildren<Image>();
        // At least one snap slot now shows a sprite.
        Assert.Contains(snaps, i => i.sprite != null);
        var popUp = s.Panel.Get<InspectablesPopUp>("activePopUp");
        Assert.True(popUp.gameObject.activeSelf);
        Assert.Equal("Clasp.text", popUp.Get<Text>("bodyText").text);

        // The next press only closes the pop-up; the engraving's animation holds the end until its event.
        Tap(s.Engraving.transform.position);
        Assert.False(popUp.gameObject.activeSelf);
        Assert.Equal("1/2", Found(s).text);
        Tap(s.Engraving.transform.position);
        Assert.Equal("2/2", Found(s).text);
        // The engraving's tap sets its "open" parameter, starting the animation.
        Assert.True(s.Engraving.Animator.GetBool("open"));
        var continueButton = s.Panel.Get<Button>("continueButton");
        Assert.False(continueButton.gameObject.activeSelf);
        // The animation end event names "Engraving", the animationID in preFramingAnimationData.
        s.Engraving.GetComponent<InspectableHotSpotAnimationEventDispatcher>().OnAnimationEnd("Engraving");
        EngineLoop.Run(() => false, Dt, 10);
        Assert.True(allFound);
        Assert.True(continueButton.gameObject.activeSelf);

        EventSystem.SendClick(continueButton.gameObject);
        EngineLoop.Frame(Dt);
        Signals.Get<InspectablesAllHotSpotsFound>().RemoveListener(onAll);
        Signals.Get<GameModeEndedSignal>().RemoveListener(onEnded);
        Assert.True(ended.Success);
        // s.Mode == null uses Unity's equality, which is true once the component has been
        // destroyed.
        Assert.True(s.Mode == null);
        Assert.False(s.Panel.gameObject.activeSelf);
    }

    [Fact]
    public void AnUnframedHotSpotFoundFirstLetsTheNextCount()
    {
        // The engraving is a plain scratch: no framing, no animation; its response ends at once.
        var s = Start((scene, data) => scene.Engraving.Set("hasPreFramingAnimation", false));
        bool allFound = false;
        Callback onAll = () => allFound = true;
        Signals.Get<InspectablesAllHotSpotsFound>().AddListener(onAll);
        // Found first and with no framing or animation, the engraving still counts.
        Tap(s.Engraving.transform.position);
        Assert.Equal("1/2", Found(s).text);
        // The clasp then completes the count.
        Tap(s.Clasp.transform.position);
        Signals.Get<InspectablesAllHotSpotsFound>().RemoveListener(onAll);
        Assert.Equal("2/2", Found(s).text);
        Assert.True(allFound);
    }

    [Fact]
    public void HintComesAfterMissedTapsOrIdleTimeAndRevealsTheNextHotSpot()
    {
        var s = Start();
        var hint = s.Panel.Get<Button>("hintButton");
        // This point is 3 units above the locket's centre, clear of both hot spots.
        var empty = Camera.main.WorldToScreenPoint(s.Mode.transform.position + Vector3.up * 3f);
        // Ten missed taps of one frame each do not bring the hint; the eleventh does.
        for (int i = 0; i < 10; i++) Tap(empty, 1);
        Assert.False(hint.gameObject.activeSelf);
        Tap(empty, 1);
        Assert.True(hint.gameObject.activeSelf);

        EventSystem.SendClick(hint.gameObject);
        EngineLoop.Run(() => false, Dt, 90);
        Assert.False(hint.gameObject.activeSelf);
        // The hint finds the next hot spot for the player, so the count moves to 1/2.
        Assert.Equal("1/2", Found(s).text);

        // After one more miss, the idle wait begins.
        Tap(empty, 30);
        // The hint does not show within 38 steps of 0.5 s, 19 s, and does show within 4 more
        // steps, by 21 s.
        EngineLoop.Run(() => hint.gameObject.activeSelf, 0.5f, 38);
        Assert.False(hint.gameObject.activeSelf);
        EngineLoop.Run(() => hint.gameObject.activeSelf, 0.5f, 4);
        Assert.True(hint.gameObject.activeSelf);
    }

    [Fact]
    public void InOrderModeTellsOfAnEarlyTapAndCountsNothing()
    {
        var s = Start((scene, data) =>
        {
            // In-order mode with the sequence numbers swapped makes the clasp the second hot spot.
            data.FindHotSpotsInorder = true;
            scene.Clasp.Set("sequenceNumber", 2);
            scene.Engraving.Set("sequenceNumber", 1);
        });
        var snaps = s.Panel.Get<GridLayoutGroup>("hotSpotSnapsLayout").GetComponentsInChildren<Image>();
        Tap(s.Clasp.transform.position);
        // The early tap counts nothing, shows the clasp's out-of-order text and fills no snap
        // slot.
        Assert.Equal("0/2", Found(s).text);
        Assert.Equal("Clasp.early", s.Panel.Get<InspectablesPopUp>("activePopUp").Get<Text>("bodyText").text);
        Assert.DoesNotContain(snaps, i => i.sprite != null);
    }

    [Fact]
    public void TimerEndFramesTheNextHotSpotAndFadesOutToTheEnd()
    {
        GameModeEndedVO ended = null;
        bool allFound = false;
        var s = Start((scene, data) =>
        {
            data.FadeToBlackAtTheEnd = true;
            var digit = new GameObject("Digit");
            digit.transform.SetParent(scene.Mode.transform, false);
            digit.AddComponent<MeshRenderer>();
            var d = digit.AddComponent<DigitalClockDigit>();
            // The clock starts at 2 s, and the same digit is given for all four places.
            digit.AddComponent<DigitalClock>().Set("startSeconds", 2).Set("minutesTens", d).Set("minutesUnits", d).Set("secondsTens", d).Set("secondsUnits", d);
        });
        Callback<GameModeType, GameModeEndedVO> onEnded = (mode, vo) => ended = vo;
        Callback onAll = () => allFound = true;
        Signals.Get<GameModeEndedSignal>().AddListener(onEnded);
        Signals.Get<InspectablesAllHotSpotsFound>().AddListener(onAll);
        var pp = Camera.main.GetComponent<PostProcessor>();
        // The post processor's Multiplier falls below 0.5 as the fade to black runs, within 240
        // frames, 4 s.
        Assert.True(EngineLoop.Run(() => pp.Multiplier < 0.5f, Dt, 240));
        Assert.False(s.Panel.gameObject.activeSelf);
        // The mode ends within 120 more frames.
        Assert.True(EngineLoop.Run(() => ended != null, Dt, 120));
        Signals.Get<GameModeEndedSignal>().RemoveListener(onEnded);
        Signals.Get<InspectablesAllHotSpotsFound>().RemoveListener(onAll);
        // The timer end finishes the mode without all the hot spots having been found.
        Assert.False(allFound);
        // Multiplier is back at 1 once the mode has ended.
        Assert.Equal(1f, pp.Multiplier);
        // One more frame lets the mode's object be destroyed.
        EngineLoop.Frame(Dt);
        Assert.True(s.Mode == null);
    }
}

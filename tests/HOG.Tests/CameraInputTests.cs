// The scene camera follows drags and pinches through InputManager, within its rig's bounds; a restriction or the UI keeps input from it.
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.RestrictionSystem;

/// <summary>
/// Each test calls Rig, so every test gets a fresh InputManager, EventSystem and rig of its own.
/// </summary>
public class CameraInputTests
{
    /// <summary>The input manager and event system the Init scene holds, and a location's camera rig.</summary>
    static CamController Rig()
    {
        new GameObject("InputManager").AddComponent<InputManager>();
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        // SelectiveInputModule is the module whose Block flag the UI test sets later to stop
        // presses.
        es.AddComponent<SelectiveInputModule>();
        // The returned CamController gives CurrentX and CurrentY, which the assertions keep within
        // -1 to 1.
        return Game.Rig();
    }

    static void Frames(int n)
    {
        // Each step advances one frame of 1/60 s, so Frames(2) lets two updates run after the
        // input.
        for (int i = 0; i < n; i++) EngineLoop.Frame(1f / 60f);
    }

    [Fact]
    public void DragPinchAndSignalsMoveAndZoomCameraWithinItsBounds()
    {
        var cc = Rig();
        var cam = Camera.main;
        var pp = cam.GetComponent<PostProcessor>();

        // A drag of 30 px right and 15 px up moves the camera the other way: both coordinates turn
        // negative but stay inside -1.
        Game.Drag(new Vector2(640, 360), new Vector2(670, 375));
        Assert.InRange(cc.CurrentX, -0.9f, -0.2f);
        Assert.InRange(cc.CurrentY, -0.9f, -0.05f);
        // The camera's local x is twice CurrentX while local y equals it, so CurrentX -0.5 puts
        // the camera at x -1 and the bound -1 puts it at -2.
        Assert.Equal(2f * cc.CurrentX, cam.transform.localPosition.x, 3);
        Assert.Equal(cc.CurrentY, cam.transform.localPosition.y, 3);

        // Dragged past the edge the view stretches, and springs back once released.
        InputSimulation.PointerDown(new Vector2(400, 360));
        EngineLoop.Frame(1f / 60f);
        // Ten moves of 40 px, from 440 to 800, drag 400 px right in one press, far more than the
        // rig's range, so CurrentX pins at its bound.
        for (int x = 440; x <= 800; x += 40)
        {
            InputSimulation.PointerMove(new Vector2(x, 360));
            EngineLoop.Frame(1f / 60f);
        }
        // Pinned at -1, the camera stays at x -2, and the overshoot shows only as a negative
        // stretchFactorX on the PostProcessor.
        Assert.Equal(-1f, cc.CurrentX);
        Assert.Equal(-2f, cam.transform.localPosition.x, 3);
        Assert.True(pp.Get<float>("stretchFactorX") < 0f);
        InputSimulation.PointerUp(new Vector2(800, 360));
        // Once the pointer is up, the stretch eases back to exactly zero within 120 frames.
        Assert.True(EngineLoop.Run(() => pp.Get<float>("stretchFactorX") == 0f, maxFrames: 120));

        bool zoomed = false;
        Callback onZoom = () => zoomed = true;
        Signals.Get<CameraZoomedIn>().AddListener(onZoom);
        // The fingers start 200 px apart and move to 600 px apart, an outward pinch that must
        // raise CameraZoomedIn.
        InputSimulation.TouchDown(0, new Vector2(540, 360));
        InputSimulation.TouchDown(1, new Vector2(740, 360));
        EngineLoop.Frame(1f / 60f);
        InputSimulation.TouchMove(0, new Vector2(340, 360));
        InputSimulation.TouchMove(1, new Vector2(940, 360));
        Assert.True(EngineLoop.Run(() => zoomed, maxFrames: 60));
        // The listener is taken off again so it does not stay attached to the signal once this
        // test ends.
        Signals.Get<CameraZoomedIn>().RemoveListener(onZoom);
        InputSimulation.TouchUp(0);
        InputSimulation.TouchUp(1);
        Frames(2);
        // After the pinch the field of view is 50 degrees, and the position is still inside the
        // bounds.
        Assert.Equal(50f, cam.fieldOfView, 3);
        Assert.InRange(cc.CurrentX, -1f, 1f);
        Assert.InRange(cc.CurrentY, -1f, 1f);

        // SetCameraXYSignal sets the position at once: the values are read back with no frame run
        // in between.
        Signals.Get<SetCameraXYSignal>().Dispatch(0.5f, -0.5f);
        Assert.Equal(0.5f, cc.CurrentX);
        Assert.Equal(-0.5f, cc.CurrentY);
    }

    [Fact]
    public void DragStaysRefusedWhileRestrictedThroughAJumpAndDolly()
    {
        var cc = Rig();
        // A 20 px drag with no restriction gives the reference offset, which must be negative.
        Game.Drag(new Vector2(640, 360), new Vector2(660, 360));
        float once = cc.CurrentX;
        Assert.True(once < 0f);
        // Back to the origin, so the later drags start from the same point as this one.
        Signals.Get<SetCameraXYSignal>().Dispatch(0f, 0f);

        // The same "tutorial" key is passed to UnrestrictFeature below to lift the restriction.
        RestrictionManager.Instance.RestrictFeature(RestrictableFeature.DragCamera, "tutorial");
        var go = new GameObject("Story");
        // The object stays inactive while its FSM is filled in, so the state machine starts only
        // with Jump and its transition already set.
        go.SetActive(false);
        var fsm = go.AddComponent<PlayMakerFSM>().Fsm;
        fsm.StartState = "Jump";
        fsm.States = new[]
        {
            new FsmState { Name = "Jump", Actions = new FsmStateAction[] { new CameraJumpAndDollyAction { jumpBackDistance = 3f, doDolly = true, originalCameraIsDollyTarget = true, durationSecs = 0.5f } },
                Transitions = new[] { new FsmTransition { FsmEvent = FsmEvent.Finished, ToState = "Done" } } },
            new FsmState { Name = "Done" },
        };
        go.SetActive(true);
        // The jump and dolly runs for 0.5 s, raises Finished and moves to Done; 120 frames are
        // allowed for this.
        Assert.True(EngineLoop.Run(() => fsm.ActiveStateName == "Done", maxFrames: 120));
        // Despite the 3-unit jump back, the rig's z is 0 once the action is done.
        Assert.Equal(0f, cc.transform.position.z, 3);

        Game.Drag(new Vector2(640, 360), new Vector2(660, 360));
        // Still restricted after the camera action, the drag leaves CurrentX at 0.
        Assert.Equal(0f, cc.CurrentX);

        RestrictionManager.Instance.UnrestrictFeature(RestrictableFeature.DragCamera, "tutorial");
        Game.Drag(new Vector2(640, 360), new Vector2(660, 360));
        // Once the restriction is lifted, the same drag gives the same offset as the first one, to
        // four decimals.
        Assert.Equal(once, cc.CurrentX, 4);
    }

    [Fact]
    public void PressOnUiNeverReachesCameraAndBlockerPassesOnlyExceptions()
    {
        var cc = Rig();
        // The GraphicRaycaster on the canvas lets the EventSystem hit the panel, whose anchors and
        // zero sizeDelta cover the left half of the screen.
        var panel = ScreenKit.UI<RectTransform>("Panel", ScreenKit.UI<Canvas>("Canvas").gameObject.AddComponent<GraphicRaycaster>());
        panel.anchorMin = Vector2.zero;
        panel.anchorMax = new Vector2(0.5f, 1f);
        panel.sizeDelta = Vector2.zero;
        panel.gameObject.AddComponent<Image>();
        int clicks = 0;
        panel.gameObject.AddComponent<Button>().onClick.AddListener(() => clicks++);
        Frames(2);

        // At x 300 the press lands on the panel, so the button counts a click and the camera stays
        // at 0, even though the pointer moved 30 px.
        Game.Drag(new Vector2(300, 360), new Vector2(330, 360));
        Assert.Equal(0f, cc.CurrentX);
        Assert.Equal(1, clicks);

        // With Block set, the same still press no longer reaches the button.
        EventSystem.current.GetComponent<SelectiveInputModule>().Block = true;
        Game.Drag(new Vector2(300, 360), new Vector2(300, 360), 1);
        Assert.Equal(1, clicks);
        // Once the panel has the UIBlockerException tag, its press gets past the blocker and the
        // count rises to 2.
        panel.gameObject.tag = "UIBlockerException";
        Game.Drag(new Vector2(300, 360), new Vector2(300, 360), 1);
        Assert.Equal(2, clicks);
    }
}

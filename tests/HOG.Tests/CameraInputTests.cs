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

public class CameraInputTests : SceneTest
{
    /// <summary>The input manager and event system the Init scene holds.</summary>
    public static void Input()
    {
        new GameObject("InputManager").AddComponent<InputManager>();
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<SelectiveInputModule>();
    }

    /// <summary>A location's camera rig as the scenes hold it: the controller, its end points 2 units left/right and 1 up/down, and the main camera with its post processor.</summary>
    public static CamController Rig()
    {
        var rig = new GameObject("CameraRig");
        rig.SetActive(false);
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.SetParent(rig.transform, false);
        cam.AddComponent<Camera>();
        cam.AddComponent<PostProcessor>();
        var cc = rig.AddComponent<CamController>();
        var points = new (string, Vector3)[] { ("center", Vector3.zero), ("leftEndRotation", Vector3.right * -2), ("rightEndRotation", Vector3.right * 2),
            ("bottomEndRotation", -Vector3.up), ("topEndRotation", Vector3.up), ("topLeftRotation", Vector3.zero), ("bottomLeftRotation", Vector3.zero),
            ("bottomRightRotation", Vector3.zero), ("topRightRotation", Vector3.zero) };
        foreach (var (field, pos) in points)
        {
            var t = new GameObject(field).transform;
            t.SetParent(rig.transform, false);
            t.localPosition = pos;
            cc.Set(field, t);
        }
        cc.Set("fov", 60f).Set("minFoV", 40f).Set("maxFoV", 60f);
        rig.SetActive(true);
        return cc;
    }

    public static void Drag(Vector2 from, Vector2 to, int steps = 3)
    {
        InputSimulation.PointerDown(from);
        EngineLoop.Frame(1f / 60f);
        for (int i = 1; i <= steps; i++)
        {
            InputSimulation.PointerMove(Vector2.Lerp(from, to, i / (float)steps));
            EngineLoop.Frame(1f / 60f);
        }
        InputSimulation.PointerUp(to);
        EngineLoop.Frame(1f / 60f);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Frame(1f / 60f);
    }

    [Fact]
    public void DragPinchAndSignalsMoveAndZoomCameraWithinItsBounds()
    {
        EngineLoop.Reset();
        Input();
        var cc = Rig();
        var cam = Camera.main;
        var pp = cam.GetComponent<PostProcessor>();

        Drag(new Vector2(640, 360), new Vector2(670, 375));
        Assert.InRange(cc.CurrentX, -0.9f, -0.2f);
        Assert.InRange(cc.CurrentY, -0.9f, -0.05f);
        Assert.Equal(2f * cc.CurrentX, cam.transform.localPosition.x, 3);
        Assert.Equal(cc.CurrentY, cam.transform.localPosition.y, 3);

        // Dragged past the edge the view stretches, and springs back once released.
        InputSimulation.PointerDown(new Vector2(400, 360));
        EngineLoop.Frame(1f / 60f);
        for (int x = 440; x <= 800; x += 40)
        {
            InputSimulation.PointerMove(new Vector2(x, 360));
            EngineLoop.Frame(1f / 60f);
        }
        Assert.Equal(-1f, cc.CurrentX);
        Assert.Equal(-2f, cam.transform.localPosition.x, 3);
        Assert.True(pp.Get<float>("stretchFactorX") < 0f);
        InputSimulation.PointerUp(new Vector2(800, 360));
        Assert.True(EngineLoop.Run(() => pp.Get<float>("stretchFactorX") == 0f, maxFrames: 120));

        bool zoomed = false;
        Callback onZoom = () => zoomed = true;
        Signals.Get<CameraZoomedIn>().AddListener(onZoom);
        InputSimulation.TouchDown(0, new Vector2(540, 360));
        InputSimulation.TouchDown(1, new Vector2(740, 360));
        EngineLoop.Frame(1f / 60f);
        InputSimulation.TouchMove(0, new Vector2(340, 360));
        InputSimulation.TouchMove(1, new Vector2(940, 360));
        Assert.True(EngineLoop.Run(() => zoomed, maxFrames: 60));
        Signals.Get<CameraZoomedIn>().RemoveListener(onZoom);
        InputSimulation.TouchUp(0);
        InputSimulation.TouchUp(1);
        Frames(2);
        Assert.Equal(50f, cam.fieldOfView, 3);
        Assert.InRange(cc.CurrentX, -1f, 1f);
        Assert.InRange(cc.CurrentY, -1f, 1f);

        Signals.Get<SetCameraXYSignal>().Dispatch(0.5f, -0.5f);
        Assert.Equal(0.5f, cc.CurrentX);
        Assert.Equal(-0.5f, cc.CurrentY);
    }

    [Fact]
    public void DragStaysRefusedWhileRestrictedThroughAJumpAndDolly()
    {
        EngineLoop.Reset();
        Input();
        var cc = Rig();
        Drag(new Vector2(640, 360), new Vector2(660, 360));
        float once = cc.CurrentX;
        Assert.True(once < 0f);
        Signals.Get<SetCameraXYSignal>().Dispatch(0f, 0f);

        RestrictionManager.Instance.RestrictFeature(RestrictableFeature.DragCamera, "tutorial");
        var go = new GameObject("Story");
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
        Assert.True(EngineLoop.Run(() => fsm.ActiveStateName == "Done", maxFrames: 120));
        Assert.Equal(0f, cc.transform.position.z, 3);

        Drag(new Vector2(640, 360), new Vector2(660, 360));
        Assert.Equal(0f, cc.CurrentX);

        RestrictionManager.Instance.UnrestrictFeature(RestrictableFeature.DragCamera, "tutorial");
        Drag(new Vector2(640, 360), new Vector2(660, 360));
        Assert.Equal(once, cc.CurrentX, 4);
    }

    [Fact]
    public void PressOnUiNeverReachesCameraAndBlockerPassesOnlyExceptions()
    {
        EngineLoop.Reset();
        Input();
        var cc = Rig();
        var canvas = new GameObject("Canvas", typeof(RectTransform)) { layer = 5 };
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        var panel = new GameObject("Panel", typeof(RectTransform)) { layer = 5 };
        panel.transform.SetParent(canvas.transform, false);
        var rt = (RectTransform)panel.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = new Vector2(0.5f, 1f);
        rt.sizeDelta = Vector2.zero;
        panel.AddComponent<Image>();
        int clicks = 0;
        panel.AddComponent<Button>().onClick.AddListener(() => clicks++);
        Frames(2);

        Drag(new Vector2(300, 360), new Vector2(330, 360));
        Assert.Equal(0f, cc.CurrentX);
        Assert.Equal(1, clicks);

        EventSystem.current.GetComponent<SelectiveInputModule>().Block = true;
        Drag(new Vector2(300, 360), new Vector2(300, 360), 1);
        Assert.Equal(1, clicks);
        panel.tag = "UIBlockerException";
        Drag(new Vector2(300, 360), new Vector2(300, 360), 1);
        Assert.Equal(2, clicks);
    }
}

// Photo mode: a session on the location in photo mode opens the lens; dragged onto an object, a tap inside it photographs
// the object through the filter it needs, and the session ends with the result the mode gives.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;
using Scene = HiddenObjectSceneTests.Scene;

public class PhotoModeTests
{
    /// <summary>
    /// One frame at 60 frames per second, the step used for the pointer drag.
    /// </summary>
    const float Dt = 1f / 60f;
    CameraOverlayPanelController overlay;
    /// <summary>
    /// Null until the GameSessionEndedSignal arrives, then the result it carried.
    /// </summary>
    bool? success;

    /// <summary>Boots the game with the camera overlay the UI config lists for photo mode, and starts a photo session on the
    /// location, as a quest's loot does; the player taps to start.</summary>
    void Start()
    {
        Scene.Boot(Objects);
        ScreenKit.Screens(GameModeType.Photo, ScreenIds.CameraOverlayPanelId);
        overlay = ScreenKit.Screen<CameraOverlayPanelController>(ScreenIds.CameraOverlayPanelId, o =>
        {
            // A one-second clip gives the flash animation something to play, so a test can see it
            // playing right after a tap.
            o.Get<Animation>("flashAnim").clip = new AnimationClip().Set("m_Length", 1f);
            var uv = o.Get<Toggle>("uvToggle");
            // UV starts on, which the first test checks as the lens's active filter.
            uv.isOn = true;
            // The prefab's toggle and button call the panel.
            uv.onValueChanged.AddListener(o.OnToggleUV);
            o.uvHintButton.onClick.AddListener(o.OnHintButtonClicked);
        });
        // The listener is added before the session starts so the end result is caught.
        Signals.Get<GameSessionEndedSignal>().AddListener(ok => success = ok);
        Scene.Start(HOGGameModeType.Classic, GameModeType.Photo);
    }

    /// <summary>The location's scene for photo mode: three plain objects and one seen only under UV light.</summary>
    static void Objects()
    {
        LocationScene.Build<CameraGameMode>(GameModeType.Photo, root =>
        {
            new GameObject("GraphicsConfig").AddComponent<GraphicsConfig>();
            Game.Rig();
            for (int i = 0; i < 4; i++)
            {
                // Each object is built inactive and turned on only once its collider, renderer,
                // HiddenObject and, for the fourth, its UV filter are in place, since Unity defers
                // Awake until then.
                var o = new GameObject("obj" + i);
                o.SetActive(false);
                o.transform.SetParent(root);
                // The four objects sit at x of -6, -2, 2 and 6 and y of 1.5, 0.5, -0.5 and -1.5,
                // all ten units deep.
                o.transform.position = new Vector3(-6 + 4 * i, 1.5f - i, 10);
                o.AddComponent<BoxCollider>();
                o.AddComponent<MeshRenderer>();
                o.AddComponent<HiddenObject>();
                if (i == 3) o.AddComponent<CameraFilter>().Set("visibleFilter", FilterType.UV);
                o.SetActive(true);
            }
        });
    }

    static PostProcessor Lens { get { return Camera.main.GetComponent<PostProcessor>(); } }

    static Vector2 ScreenOf(Component c) { return Camera.main.WorldToScreenPoint(c.transform.position); }

    /// <summary>Presses the lens at its centre and drags it to the point.</summary>
    static void DragLensTo(Vector2 target)
    {
        // The lens centre is taken as half the screen minus the clamped cookie offset on each
        // axis; with an offset of (0, 0) the press starts at the screen's middle.
        var offset = Lens.CookieOffsetClamped;
        Game.Drag(new Vector2((0.5f - offset.x) * Screen.width, (0.5f - offset.y) * Screen.height), target, 4);
    }

    void UseUV(bool on)
    {
        var uv = overlay.Get<Toggle>("uvToggle");
        // The toggle is clicked only when its state differs, since a click flips it.
        if (uv.isOn != on) EventSystem.SendClick(uv.gameObject);
    }

    [Fact]
    public void LensDraggedOntoEachObjectPhotographsItUntilTheSessionSucceeds()
    {
        Start();
        Assert.True(overlay.IsInCamera);
        Assert.Equal(FilterType.UV, Lens.ActiveFilter);
        Assert.Equal(4, Scene.Current().Length);

        // Held at the screen's edge, the lens pans the camera that way.
        ConfigManager.Instance.UIConfig.CameraResponseX = new AnimationCurve(new Keyframe(0.3f, 0f), new Keyframe(0.38f, 1f));
        var cam = Object.FindObjectOfType<CamController>();
        InputSimulation.PointerDown(new Vector2(640, 360));
        EngineLoop.Frame(Dt);
        InputSimulation.PointerMove(new Vector2(1200, 360));
        EngineLoop.Run(() => false, Dt, 10);
        InputSimulation.PointerUp(new Vector2(1200, 360));
        EngineLoop.Frame(Dt);
        Assert.True(cam.CurrentX > 0.2f);
        // The camera is put back at (0, 0) before the objects are photographed.
        Signals.Get<SetCameraXYSignal>().Dispatch(0f, 0f);

        // Each pass photographs the first object still listed, with UV on only for the object that
        // has a CameraFilter; the loop ends once the mode is no longer set up.
        while (Scene.Mode.IsSetup)
        {
            var o = Scene.Current()[0];
            UseUV(o.GetComponent<CameraFilter>() != null);
            DragLensTo(ScreenOf(o));
            Game.Tap(o);
            Assert.True(overlay.Get<Animation>("flashAnim").isPlaying);
            Assert.True(!Scene.Mode.IsSetup || !Scene.Current().Contains(o));
        }
        Assert.True(EngineLoop.Run(() => success.HasValue, maxFrames: 600));
        Assert.True(success.Value);
        Assert.False(overlay.IsInCamera);
    }

    [Fact]
    public void PlainObjectOutsideTheLensOrUnderUvLightIsNotPhotographed()
    {
        Start();
        // The chosen object is obj0 at x = -6, since obj3 is as far out but has a CameraFilter. It
        // starts outside the lens, so the first tap misses; under the lens it stays while UV is on
        // and is photographed once UV is off.
        var plain = Scene.Current().Where(o => o.GetComponent<CameraFilter>() == null).OrderBy(o => -Mathf.Abs(o.transform.position.x)).First();
        Assert.False(Lens.IsPosInCookieSeeThroughArea(ScreenOf(plain)));
        Game.Tap(plain);
        DragLensTo(ScreenOf(plain));
        Game.Tap(plain);
        Assert.Contains(plain, Scene.Current());
        UseUV(false);
        Game.Tap(plain);
        Assert.DoesNotContain(plain, Scene.Current());
    }

    [Fact]
    public void IdleTimeOffersAUvHintThatTurnsTheCameraAndLensOntoAnObject()
    {
        Start();
        var hint = overlay.uvHintButton.gameObject;
        Assert.False(hint.activeSelf);
        // Up to 50 steps of half a second, 25 seconds of idle time, for the hint button to show.
        Assert.True(EngineLoop.Run(() => hint.activeSelf, 0.5f, 50));

        EventSystem.SendClick(hint);
        var hinted = Scene.Mode.CurrentGameModeData.CurrentObjects.First();
        Assert.NotEqual(0f, Object.FindObjectOfType<CamController>().CurrentX);
        Assert.True(Lens.IsPosInCookieSeeThroughArea(ScreenOf(hinted)));
        UseUV(hinted.GetComponent<CameraFilter>() != null);
        Game.Tap(hinted);
        Assert.DoesNotContain(hinted, Scene.Current());
        Assert.False(hint.activeSelf);
    }

    [Fact]
    public void FirstTimeTheUvObjectComesIntoFocusTheLensFreezesWithArrowAndCallout()
    {
        Start();
        ObjectHighlightVO arrow = null;
        CalloutVO callout = null;
        int cleared = 0;
        Signals.Get<TutorialArrowSignal>().AddListener(vo => arrow = vo);
        Signals.Get<TutorialCalloutSignal>().AddListener(vo => callout = vo);
        Signals.Get<ClearTutorialArrowsSignal>().AddListener(() => cleared++);
        Signals.Get<TutorialDynamicElementSignal>().Dispatch(new DynamicUIElementVO());

        // Only obj3 carries a CameraFilter.
        var uvObject = Object.FindObjectOfType<CameraFilter>().GetComponent<HiddenObject>();
        DragLensTo(ScreenOf(uvObject));
        Assert.NotNull(arrow);
        Assert.Equal("ftue.uv.2", callout.MessageLocaId);
        var frozen = Lens.CookieOffsetClamped;
        // Dragging toward (640, 360) leaves the clamped offset unchanged, showing the lens is
        // frozen.
        DragLensTo(new Vector2(640, 360));
        Assert.Equal(frozen, Lens.CookieOffsetClamped);

        Game.Tap(uvObject);
        Assert.DoesNotContain(uvObject, Scene.Current());
        // Photographing the UV object clears the tutorial arrows exactly once.
        Assert.Equal(1, cleared);
    }
}

// The start's loading screen, its intro video and its splash, and the outro, built as the editor's prefabs in a game
// started from the host's Init scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Object = UnityEngine.Object;

public class LoadingTests : IDisposable
{
    public void Dispose() { TestKit.Reset(); }

    /// <summary>Starts the game from the host's Init scene for the player kept in the folder (a new one by default) and,
    /// unless told not to, waits for the Metagame scene.</summary>
    internal static void Boot(string player = null, bool wait = true)
    {
        TestKit.Reset();
        InitScene.Build(player ?? Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N")));
        if (wait) Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000));
    }

    /// <summary>A UI element as a prefab holds it, under the parent (none: a root).</summary>
    internal static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform)) { layer = 5 };
        go.transform.SetParent(parent == null ? null : parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static LoadingScreenStateConfigEntry State(LoadingScreenState key, params Component[] elements)
    {
        return new LoadingScreenStateConfigEntry().Set("key", key).Set("elements", elements.Select(e => e.gameObject).ToList());
    }

    /// <summary>The loading screen the Init scene holds: the fader, the splash and scene screen prefabs, the intro video.</summary>
    static LoadingScreenController LoadingScreen()
    {
        var root = Child<RectTransform>(null, "LoadingScreen");
        root.gameObject.SetActive(false);
        Object.DontDestroyOnLoad(root.gameObject);
        var prefabs = Child<RectTransform>(root, "Prefabs");
        prefabs.gameObject.SetActive(false);

        var splash = Child<SplashLoadingContents>(prefabs, "Splash");
        var play = Child<CommonPriceButton>(splash, "Play");
        play.Set("button", play.gameObject.AddComponent<Button>());
        var bar = Child<Slider>(splash, "Bar");
        splash.Set("playButton", play).Set("facebookButton", Child<Button>(splash, "Facebook")).Set("loadingBar", bar)
            .Set("group", splash.gameObject.AddComponent<CanvasGroup>())
            .Set("stateConfiguration", new List<LoadingScreenStateConfigEntry> { State(LoadingScreenState.FirstLoading, bar),
                State(LoadingScreenState.FirstTime, play), State(LoadingScreenState.WelcomeBack, play) });
        var scene = Child<SceneLoadingContents>(prefabs, "SceneScreen");
        scene.Set("loadingBar", Child<Slider>(scene, "Bar")).Set("group", scene.gameObject.AddComponent<CanvasGroup>())
            .Set("loadingBG", Child<Image>(scene, "Background")).Set("sceneName", Child<Text>(scene, "Name"))
            .Set("stateConfiguration", new List<LoadingScreenStateConfigEntry>());

        Child<IntroVideoComponent>(root, "IntroVideo");
        var controller = root.gameObject.AddComponent<LoadingScreenController>().Set("faderImage", Child<Image>(root, "Fader"))
            .Set("splashScreenPrefab", splash).Set("sceneScreenPrefab", scene);
        root.gameObject.SetActive(true);
        return controller;
    }

    [Fact]
    public void IntroRevealsTheSplashWhosePlayStartsTheLatestBeat()
    {
        Boot(wait: false);
        var loading = LoadingScreen();
        var fader = loading.Get<Image>("faderImage");
        var splash = loading.Get<SplashLoadingContents>("splashScreen");
        var play = splash.Get<CommonPriceButton>("playButton");
        play.Get<Button>("button").onClick.AddListener(splash.OnPlayPressed);

        Assert.True(EngineLoop.Run(() => Object.FindObjectOfType<VideoPlayer>() == null, maxFrames: 600));
        Assert.True(EngineLoop.Run(() => !fader.gameObject.activeSelf, maxFrames: 600));
        Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame" && play.gameObject.activeSelf, maxFrames: 3000));
        Assert.Equal(1f, splash.Get<Slider>("loadingBar").value);

        EventSystem.SendClick(play.Get<Button>("button").gameObject);
        var session = GameSessionController.Instance.GameSessionInfo.SessionVO;
        Assert.True(session.IsStoryMode);
        Assert.Equal(2, session.ChapterItemId);
        Assert.Equal(3, session.LocationItemId);
        Assert.Equal("story_chapter1_1", session.StoryFSMAssetName);
        Assert.True(EngineLoop.Run(() => splash == null, maxFrames: 600));
    }

    [Fact]
    public void OutroStingerStopsTheMusicAndTheCutsceneEndsOnTheLogo()
    {
        Boot();
        var audio = HOGAudioManager.Instance;
        var outro = new GameObject("Outro").AddComponent<OutroAudioController>();
        outro.StingerEvent1 = HOGAudioManager.EVENT_IG_HEAD_DISCOVERY;
        var cutscene = outro.gameObject.AddComponent<FinalCutsceneController>();
        cutscene.Duration = 2;
        cutscene.Offset = new Vector3(0, 5, 0);
        cutscene.CameraTransform = new GameObject("Camera").transform;
        cutscene.Logo = Child<Image>(null, "Logo");

        cutscene.Enable();
        Assert.True(audio.IsEventPlaying("event:/music/metagame_1"));
        outro.Stinger1();
        Assert.False(audio.IsEventPlaying("event:/music/metagame_1"));
        EngineLoop.Frame(1);
        Assert.Equal(new Vector3(0, 2.5f, 0), cutscene.CameraTransform.localPosition);
        EngineLoop.Run(() => false, 0.5f, 3);
        Assert.Equal(Vector3.zero, cutscene.CameraTransform.localPosition);
        Assert.Equal(1f, cutscene.Logo.color.a);
    }
}

// The start's loading screen, its intro video and its splash, and the outro, built as the editor's prefabs in a game
// started from the host's Init scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Object = UnityEngine.Object;

public class LoadingTests
{
    /// <summary>The loading screen the Init scene holds (the fader, the splash and scene screen prefabs, the intro video),
    /// the splash showing its bar while loading and its play button after.</summary>
    static LoadingScreenController LoadingScreen()
    {
        var loading = ScreenKit.Build<LoadingScreenController>(c =>
        {
            Object.DontDestroyOnLoad(c.gameObject);
            var splash = c.Get<SplashLoadingContents>("splashScreenPrefab");
            foreach (var state in splash.Get<List<LoadingScreenStateConfigEntry>>("stateConfiguration"))
            {
                state.Elements.Add(state.Key == LoadingScreenState.FirstLoading ? splash.Get<Slider>("loadingBar").gameObject : splash.Get<CommonPriceButton>("playButton").gameObject);
            }
        });
        ScreenKit.Build<IntroVideoComponent>(parent: loading.transform);
        return loading;
    }

    [Fact]
    public void IntroRevealsTheSplashWhosePlayStartsTheLatestBeat()
    {
        InitScene.Build(Application.persistentDataPath);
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
    public void TapToStartWithoutABackgroundFadesTheSceneScreenOut()
    {
        InitScene.Build(Application.persistentDataPath);
        var loading = LoadingScreen();
        Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000));
        var scene = loading.Get<SceneLoadingContents>("sceneScreen");
        // The session's location the item database does not hold: the screen shows with no background.
        Signals.Get<LocationSetForSessionSignal>().Dispatch(99999);
        Assert.True(scene.gameObject.activeSelf);
        Assert.Null(scene.Get<Image>("loadingBG").sprite);

        // The tap to start.
        scene.Flush();
        Assert.True(EngineLoop.Run(() => !scene.gameObject.activeSelf, maxFrames: 60));
        // Set back for the next load just before the started-game signal goes out.
        Assert.Equal(1f, scene.Get<CanvasGroup>("group").alpha);
    }

    [Fact]
    public void OutroStingerStopsTheMusicAndTheCutsceneEndsOnTheLogo()
    {
        Game.Boot();
        var audio = HOGAudioManager.Instance;
        var outro = new GameObject("Outro").AddComponent<OutroAudioController>();
        outro.StingerEvent1 = HOGAudioManager.EVENT_IG_HEAD_DISCOVERY;
        var cutscene = outro.gameObject.AddComponent<FinalCutsceneController>();
        cutscene.Duration = 2;
        cutscene.Offset = new Vector3(0, 5, 0);
        cutscene.CameraTransform = new GameObject("Camera").transform;
        cutscene.Logo = ScreenKit.Build<Image>();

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

// The example host: does Unity's part for the game and no more. It sets the player's folders and
// screen, makes the Init scene's objects (host/Init.json, with the CDN and the server at this
// machine), then runs the player loop until Application.Quit or the given number of seconds.
// Usage: Host [seconds] [--mobile-data]; a line typed on stdin presses that button of the open native popup.
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.Loca;

float seconds = args.Length > 0 && float.TryParse(args[0], out var s) ? s : 0;
InitScene.Build(Path.Combine(InitScene.Root, "host", "run"), args.Contains("--mobile-data"));

// The steps the game's own log leaves unnamed.
Signals.Get<LoginSuccessfulSignal>().AddListener(provider => Debug.Log("Logged in: " + provider));
Signals.Get<SceneLoadStartedSignal>().AddListener(scene => Debug.Log("Loading scene " + scene));
Signals.Get<SceneLoadFinishedSignal>().AddListener(scene => Debug.Log("Scene loaded: " + scene));
Signals.Get<GameReadyToBeginSignal>().AddListener(() => Debug.Log("GameReadyToBeginSignal sent; ui.global.play reads " + Localization.GetLocaText("ui.global.play")));

var buttons = new ConcurrentQueue<string>();
new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) buttons.Enqueue(line.Trim()); }) { IsBackground = true }.Start();
EngineLoop.RunRealtime(() =>
{
    if (MNPopup.Open.Count > 0 && buttons.TryDequeue(out var button)) EngineLoop.Post(() => MNPopup.Open[0].Press(button));
    return seconds > 0 && Time.realtimeSinceStartup >= seconds;
});

/// <summary>The Init scene as Unity loads it first: the player's folders and screen, then the scene's objects.</summary>
public static class InitScene
{
    /// <summary>The checkout: the nearest folder above the program that holds HOG.slnx.</summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    public static void Build(string persistentDataPath, bool mobileData = false)
    {
        System.Reflection.Assembly.Load("HOG"); // the game's scripts, loaded at start as Unity does
        Application.persistentDataPath = persistentDataPath;
        Application.streamingAssetsPath = Path.Combine(Root, "host", "StreamingAssets");
        if (mobileData) Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Screen.SetResolution(1280, 720, true);
        SceneManager.LoadScene("Init");

        // The scene is a bundle in the stand-in's format; the CDN's folder (a file:// URL) is filled in here.
        string cdn = Path.Combine(Root, "stubs", "cdn").Replace('\\', '/').TrimStart('/');
        string bundle = Path.Combine(Application.persistentDataPath, "Init");
        File.WriteAllText(bundle, File.ReadAllText(Path.Combine(Root, "host", "Init.json")).Replace("$CDN", cdn));
        var load = AssetBundle.LoadFromFileAsync(bundle);
        EngineLoop.Run(() => load.isDone);
        var scene = load.assetBundle.LoadAssetAsync<GameObject>("Init");
        EngineLoop.Run(() => scene.isDone);
        UnityEngine.Object.Instantiate((GameObject)scene.asset).name = "Init";
    }

    static string FindRoot(string dir)
    {
        return File.Exists(Path.Combine(dir, "HOG.slnx")) ? dir : FindRoot(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(dir)));
    }
}

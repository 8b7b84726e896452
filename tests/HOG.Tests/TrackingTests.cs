// Tracking from a game started from the host's Init scene against the server stand-in (started here on free ports):
// a funnel step a state machine sends reaches /track through GameEventTracker; AppsFlyer's attribution is kept.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using HutongGames.PlayMaker;
using Net.Zenlevel;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Tracking;

public class TrackingTests : IDisposable
{
    readonly int httpPort = FreePort(), socketPort = FreePort();
    Process server;

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        NetworkLayerManager.Instance.Disconnect();
        TestKit.Reset();
        server.Kill();
        server.WaitForExit();
    }

    static bool Wait(Func<bool> until)
    {
        var clock = Stopwatch.StartNew();
        while (!until() && clock.Elapsed.TotalSeconds < 10)
        {
            Thread.Sleep(5);
            EngineLoop.Frame(0.05f);
        }
        return until();
    }

    [Fact]
    public void FunnelStepFromAStateMachineReachesTheServer()
    {
        server = Process.Start(new ProcessStartInfo("dotnet", $"Server.dll {httpPort} {socketPort}") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
        server.StandardOutput.ReadLine();
        TestKit.Reset();
        InitScene.Build(Path.Combine(Path.GetTempPath(), "hog-track-" + Guid.NewGuid().ToString("N")));
        HOGBootstrap.Instance.GameConfig.Set("server", new Server { ip = "127.0.0.1", port = socketPort,
            auth = new Auth { protocol = "http", ip = "127.0.0.1", port = httpPort, path = "/hogauth" } });
        Assert.True(Wait(() => NetworkLayerManager.Instance.Login == LoginStatus.Succeded));
        Assert.Contains(AppsFlyer.Recorded, e => e.Key == "LaunchedApp");

        var fsm = new GameObject("Tutorial").AddComponent<PlayMakerFSM>();
        fsm.Fsm.StartState = "Funnel";
        fsm.Fsm.States = new[] { new FsmState { Name = "Funnel", Actions = new FsmStateAction[] { new FunnelEventAction { Step = 12, StepName = "first_scene_done" } } } };
        AppsFlyerTrackerCallbacks.Instance.didReceiveConversionData("{\"campaign\":\"spring_sale\",\"af_sub2\":\"banner\"}");

        var http = new HttpClient();
        Func<string> tracked = () => http.GetStringAsync($"http://127.0.0.1:{httpPort}/track").Result;
        Assert.True(Wait(() => tracked().Contains("\"name\":\"first_scene_done\"")));
        Assert.Contains("\"step\":12", tracked());
        Assert.Contains("\"event_name\":\"launched_app\"", tracked());
        Assert.Contains("\"campaign\":\"spring_sale\"", tracked());
        Assert.Contains("first_scene_done", Analytics.Recorded);
        Assert.Equal("spring", AppsFlyerConfig.Instance.AID);
    }
}

// Tracking from a game started from the host's Init scene against the server stand-in (started here on free ports):
// the login and a funnel step a state machine sends reach /track through GameEventTracker; AppsFlyer's attribution is kept.
using System;
using System.Net.Http;
using HutongGames.PlayMaker;
using Net.Zenlevel;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Tracking;

public class TrackingTests
{
    [Fact]
    public void FunnelStepFromAStateMachineReachesTheServer()
    {
        using var server = new Game.Server();
        Game.Boot(server: server);
        Assert.True(Game.Wait(() => NetworkLayerManager.Instance.Login == LoginStatus.Succeded));
        Assert.Contains(AppsFlyer.Recorded, e => e.Key == "LaunchedApp");

        var fsm = new GameObject("Tutorial").AddComponent<PlayMakerFSM>();
        fsm.Fsm.StartState = "Funnel";
        fsm.Fsm.States = new[] { new FsmState { Name = "Funnel", Actions = new FsmStateAction[] { new FunnelEventAction { Step = 12, StepName = "first_scene_done" } } } };
        AppsFlyerTrackerCallbacks.Instance.didReceiveConversionData("{\"campaign\":\"spring_sale\",\"af_sub2\":\"banner\"}");

        var http = new HttpClient();
        Func<string> tracked = () => http.GetStringAsync($"http://127.0.0.1:{server.HttpPort}/track").Result;
        Assert.True(Game.Wait(() => tracked().Contains("\"name\":\"first_scene_done\"")));
        Assert.True(Game.Wait(() => tracked().Contains("\"uid\":\"" + ModelManager.Instance.Player.PlayerId + "\"")));
        Assert.Contains("\"event_name\":\"login\"", tracked());
        Assert.Contains("\"step\":12", tracked());
        Assert.Contains("\"event_name\":\"launched_app\"", tracked());
        Assert.Contains("\"campaign\":\"spring_sale\"", tracked());
        Assert.Contains("first_scene_done", Analytics.Recorded);
        Assert.Equal("spring", AppsFlyerConfig.Instance.AID);
    }
}

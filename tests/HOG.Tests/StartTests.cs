// The start as Unity makes it: the host's Init scene, whose HOGBootstrap reads the stand-in CDN and ends in the Metagame scene
// (or, for a new player under the story-beat restriction, in the first beat's session).
using System;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenlevel.HOG.GameSession;

public class StartTests
{
    [Fact]
    public void BootstrapReachesMetagame()
    {
        InitScene.Build(Application.persistentDataPath);

        Assert.True(EngineLoop.Run(() => SceneManager.GetActiveScene().name == "Metagame", maxFrames: 3000));
    }

    [Fact]
    public void NewPlayerWithTheStoryBeatRestrictionStartsTheFirstBeat()
    {
        // The starting pack also grants the ftue item, whose holding restricts ProgressStoryBeat.
        Assert.Throws<TimeoutException>(() => Game.Boot(configs: configs =>
            configs["assets"]["BootstrapModule"]["fields"]["packageContents"]["items"].AsArray().Add(new JsonObject { ["item"] = 8, ["value"] = 1 })));

        var session = GameSessionController.Instance.GameSessionInfo.SessionVO;
        Assert.Equal((Game.Location1, "Location1", "story_chapter1_1", true), (session.LocationItemId, session.SceneName, session.StoryFSMAssetName, session.IsStoryMode));
    }
}

// The start as Unity makes it: the host's Init scene, whose HOGBootstrap reads the stand-in CDN and ends in the Metagame scene.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenlevel.AssetBundle;

public class StartTests
{
    [Fact]
    public void BootstrapReachesMetagame()
    {
        InitScene.Build(Path.Combine(Path.GetTempPath(), "hog-start-" + Guid.NewGuid().ToString("N")));

        Assert.True(EngineLoop.Run(() => SceneManager.GetActiveScene().name == "Metagame", maxFrames: 3000));
        AssetBundleManager.Dispose();
    }
}

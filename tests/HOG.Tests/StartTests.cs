// The start as Unity makes it: the host's Init scene, whose HOGBootstrap reads the stand-in CDN and ends in the Metagame scene.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.Messaging;

public class StartTests
{
    [Fact]
    public void BootstrapReachesMetagame()
    {
        NewSession();
        InitScene.Build(Path.Combine(Path.GetTempPath(), "hog-start-" + Guid.NewGuid().ToString("N")));

        Assert.True(EngineLoop.Run(() => SceneManager.GetActiveScene().name == "Metagame", maxFrames: 3000));
        AssetBundleManager.Dispose();
        NewSession();
    }

    /// <summary>A new play session: no objects, and no signal listeners left by the managers of another.</summary>
    static void NewSession()
    {
        EngineLoop.Reset();
        foreach (var f in typeof(Signals).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) ((IDictionary)f.GetValue(null)).Clear();
    }
}

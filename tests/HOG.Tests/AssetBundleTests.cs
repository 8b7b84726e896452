// The bundle system started as HOGBootstrap starts it reads the CDN folder through file:// URLs and hands out a bundled asset with its fields.
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenlevel.AssetBundle;
using Zenlevel.HOG.GameMode;

public class AssetBundleTests
{
    [Fact]
    public void ManagerLoadsBundledAssetFromCdn()
    {
        var data = Path.Combine(AppContext.BaseDirectory, "Data", "Bundles");
        // The streaming folder and the CDN URL both point into the Bundles data under the test's
        // base directory.
        Application.streamingAssetsPath = Path.Combine(data, "streaming");
        // Every reachability query answers local-area network, ignoring its argument, so the
        // result does not depend on the machine running the test.
        AssetBundleLoader.GetNetworkReachability = force => NetworkReachability.ReachableViaLocalAreaNetwork;
        var config = ScriptableObject.CreateInstance<AssetBundleConfig>();
        config.Url = new Uri(Path.Combine(data, "cdn")).AbsoluteUri;
        // ready stays null until the callback runs, so HasValue marks that it ran and Value gives
        // its outcome.
        bool? ready = null;
        AssetBundleManager.Initialize(config, isReady => ready = isReady);
        // Run is asserted true, so the callback must arrive within 600 frames.
        Assert.True(EngineLoop.Run(() => ready.HasValue, maxFrames: 600));
        Assert.True(ready.Value);

        HOGModeConfig modeConfig = null;
        // The asset is requested by its type's name.
        AssetBundleManager.LoadAssetPrefab(nameof(HOGModeConfig), delegate(string name, HOGModeConfig asset) { modeConfig = asset; });
        Assert.True(EngineLoop.Run(() => modeConfig != null, maxFrames: 600));

        Assert.Equal(0.25f, modeConfig.ThumbSize);
        Assert.Equal(new[] { 20f, 40f }, modeConfig.TimeLimits);
        Assert.Equal(new[] { "TimerPanel" }, modeConfig.CompetitiveModeScreens.PanelIds);
        // Loading the config leaves its bundle, gamemode, in the cache.
        Assert.True(AssetBundleLoader.IsBundleCached("gamemode"));
    }
}

// HogLog prints a channel's message only while the log configuration has the channel on; errors show anyway.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;

public class HogLogTests
{
    [Fact]
    public void ChannelMessagePrintedOnlyWhileChannelIsOn()
    {
        var printed = new List<string>();
        // Every printed log message is collected as its text.
        Application.logMessageReceived += (text, stackTrace, type) => printed.Add(text);
        var config = ScriptableObject.CreateInstance<HogLogConfig>();
        config.SetLoggerColors();

        // This message is printed, since the channel is on at this point.
        HogLog.LogRelease("bundles ready", LogChannel.AssetBundles);
        config.CurrentChannels[(int)LogChannel.AssetBundles] = false;
        // UpdateLogger applies the change made to CurrentChannels.
        config.UpdateLogger();
        HogLog.LogRelease("hidden", LogChannel.AssetBundles);
        HogLog.LogError("bundle failed", LogChannel.AssetBundles);
        // SelectAll turns all channels back on.
        config.SelectAll();

        // Each line reads "<color=#…>[Channel]</color> message"; cutting after "</color> ", 9
        // characters, leaves the message text.
        Assert.Equal(new[] { "bundles ready", "bundle failed" }, printed.ConvertAll(text => text.Substring(text.IndexOf("</color> ") + 9)));
        Assert.StartsWith("<color=#" + HogLogConfig.ColorToHex(config.CustomColors[(int)LogChannel.AssetBundles]) + ">[AssetBundles]", printed[0]);
    }
}

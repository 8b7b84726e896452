// The network jobs from the host's Init scene against the server stand-in (started here on free ports, stopped after).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Network;

public class NetworkTests : IDisposable
{
    readonly int httpPort = FreePort(), socketPort = FreePort();
    Process server;
    GameObject popup;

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
        AssetBundleManager.Dispose();
        UnityEngine.Object.Destroy(popup); // its signal listeners go with it
        EngineLoop.Frame(0.05f);
        if (server != null) { server.Kill(); server.WaitForExit(); }
    }

    /// <summary>Frames with short sleeps, since sockets need real time.</summary>
    static bool Wait(Func<bool> until, float seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!until() && clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(5);
            EngineLoop.Frame(0.05f);
        }
        return until();
    }

    /// <summary>Starts the game from the Init scene, its server settings at the stand-in, until the guest may send transactions.</summary>
    PlayerProfile Start(bool withServer = true)
    {
        if (withServer)
        {
            server = Process.Start(new ProcessStartInfo("dotnet", $"Server.dll {httpPort} {socketPort}") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });
            server.StandardOutput.ReadLine();
        }
        TestKit.Reset();
        InitScene.Build(Path.Combine(Path.GetTempPath(), "hog-net-" + Guid.NewGuid().ToString("N")));
        HOGBootstrap.Instance.GameConfig.Set("server", new Server { ip = "127.0.0.1", port = socketPort,
            auth = new Auth { protocol = "http", ip = "127.0.0.1", port = httpPort, path = "/hogauth" } });
        Assert.True(Wait(() => NetworkLayerManager.Instance.Initialized));
        Assert.Equal(withServer, Wait(() => NetworkLayerManager.Instance.CanSendPendingInventoryTransactions, withServer ? 10 : 1));
        return ModelManager.Instance.Player;
    }

    static void Credit(int itemId, long quantity)
    {
        var transaction = new Transaction();
        transaction.Credits.Add(new TransactionElement(itemId, quantity));
        Assert.True(TransactionManager.Instance.AttemptTransaction(transaction));
    }

    [Fact]
    public void GuestLogsInAndTakesServerTime()
    {
        Start();
        Assert.Equal(LoginStatus.Succeded, NetworkLayerManager.Instance.Login);
        Assert.True(Wait(() => !TimerManager.Instance.Get<bool>("fallback")));
    }

    [Fact]
    public void TransactionIsConfirmed()
    {
        var player = Start();
        Credit(4, 100);
        Assert.True(Wait(() => player.PendingTransactions.Count == 0));
        Assert.True(player.ServerTimestamp > 0);
    }

    [Fact]
    public void PendingStepsGoInBatches()
    {
        var player = Start();
        Assert.True(Wait(() => player.PendingTransactions.Count == 0));
        TransactionManager.Instance.Set("maxTransactionsUploadPerFrame", 1);
        Credit(4, 100);
        Credit(6, 10);
        TransactionManager.Instance.ProcessAllPendingTransactions();
        Assert.Single(player.PendingTransactions, step => step.Sent);
    }

    [Fact]
    public void UnansweredStepIsSentAgainAfterReconnect()
    {
        var player = Start();
        Credit(4, 100);
        player.PendingTransactions.ForEach(step => step.Sent = true);
        NetworkLayerManager.Instance.Reconnect();
        Assert.True(Wait(() => player.PendingTransactions.Count == 0));
    }

    [Fact]
    public void ConflictRestoresServerData()
    {
        var player = Start();
        Credit(4, 100);
        Assert.True(Wait(() => player.PendingTransactions.Count == 0));
        long coins = player.GetItemValue(4);
        string guestId = player.GuestId, playerId = player.PlayerId;
        player.ServerTimestamp = 1;
        player.UpdateItem(new TransactionStep(TransactionStepType.Overwrite, 4, 7));

        popup = new GameObject("PlayerDataConflictPopup");
        popup.SetActive(false);
        var contents = new GameObject("Contents").AddComponent<RectTransform>();
        var controller = popup.AddComponent<PlayerDataConflictPopupController>().Set("contents", contents)
            .Set("latest", new GameObject("Latest").AddComponent<RectTransform>()).Set("transition", popup.AddComponent<BasicScreenTransition>())
            .Set("serverTimestamp", new GameObject("Server").AddComponent<Text>()).Set("localTimestamp", new GameObject("Local").AddComponent<Text>());
        popup.SetActive(true);
        NetworkLayerManager.Instance.Reconnect();
        Assert.True(Wait(() => contents.gameObject.activeSelf));

        controller.RestoreFromServerData();
        Assert.True(Wait(() => player.GetItemValue(4) == coins));
        Assert.Equal(guestId, player.GuestId);
        Assert.Equal(playerId, player.PlayerId);
    }

    [Fact]
    public void TrackedEventsReachServer()
    {
        var player = Start();
        var http = new System.Net.Http.HttpClient();
        Func<string> tracked = () => http.GetStringAsync($"http://127.0.0.1:{httpPort}/track").Result;
        Assert.True(Wait(() => tracked().Contains("\"uid\":\"" + player.PlayerId + "\"")));
        Assert.Contains("\"event_name\":\"login\"", tracked());
    }

    [Fact]
    public void RetriesWithoutServer()
    {
        Start(withServer: false);
        int exceptions = 0;
        Application.logMessageReceived += (message, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Wait(() => false, 2);
        Assert.Equal(0, exceptions);
        Assert.NotEqual(LoginStatus.Succeded, NetworkLayerManager.Instance.Login);
        Assert.True(NetworkLayerManager.Instance.Get<int>("reconnectRetryAmount") >= 3);
    }
}

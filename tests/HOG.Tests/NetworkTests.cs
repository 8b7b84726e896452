// The network jobs from the host's Init scene against the server stand-in (started here on free ports, stopped after):
// the guest's login, the transactions it sends and sends again, a data conflict settled either way, retries without a server, and a link the server closes.
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Network;

/// <summary>
/// Drives NetworkLayerManager, TransactionManager and the data conflict popup against a Game.Server
/// created per test and disposed by its using declaration. Start boots the game and waits until the
/// layer is initialized and, when a server is given, until pending inventory transactions may be
/// sent. Conflict builds the popup and forces a reconnect that raises it. Tests then change the
/// profile by crediting items, setting ServerTimestamp or setting Sent flags by hand, and wait for
/// the outcome through Game.Wait. Two tests go around the server: one drives AsyncNetworkLayer
/// against a raw TcpListener, and one boots with no server at all.
/// </summary>
public class NetworkTests
{
    /// <summary>Starts the game, its server the stand-in given (or none), until the guest may send transactions.</summary>
    static PlayerProfile Start(Game.Server server)
    {
        Game.Boot(server: server);
        // Initialization is expected whether or not a server exists.
        Assert.True(Game.Wait(() => NetworkLayerManager.Instance.Initialized));
        // The wait's result must equal whether a server exists. With a server it may last up to 10
        // and must succeed. With none it is capped at 1 and must time out, so null expects false.
        Assert.Equal(server != null, Game.Wait(() => NetworkLayerManager.Instance.CanSendPendingInventoryTransactions, server != null ? 10 : 1));
        return ModelManager.Instance.Player;
    }

    /// <summary>The data conflict popup as its prefab holds it; a reconnect finds the device's data older than the server's.</summary>
    static PlayerDataConflictPopupController Conflict()
    {
        // The popup's transition field is given a BasicScreenTransition on its own object, in
        // place of the one its prefab would hold.
        var popup = ScreenKit.Build<PlayerDataConflictPopupController>(p => p.Set("transition", p.gameObject.AddComponent<BasicScreenTransition>()));
        // The reconnect is what compares the device's data with the server's and raises the popup.
        NetworkLayerManager.Instance.Reconnect();
        var contents = popup.Get<RectTransform>("contents").gameObject;
        // The popup counts as shown once its contents object is active.
        Assert.True(Game.Wait(() => contents.activeSelf));
        return popup;
    }

    [Fact]
    public void GuestLogsInAndTakesServerTime()
    {
        using var server = new Game.Server();
        Start(server);
        Assert.Equal(LoginStatus.Succeded, NetworkLayerManager.Instance.Login);
        // The timer's fallback flag turning false is taken as server time having arrived after
        // login.
        Assert.True(Game.Wait(() => !TimerManager.Instance.Get<bool>("fallback")));
    }

    [Fact]
    public void TransactionIsConfirmed()
    {
        using var server = new Game.Server();
        var player = Start(server);
        // Crediting 100 coins queues a transaction step. Confirmation shows as an empty pending
        // list and a ServerTimestamp set by the reply.
        Game.Credit(Game.Coins, 100);
        Assert.True(Game.Wait(() => player.PendingTransactions.Count == 0));
        Assert.True(player.ServerTimestamp > 0);
    }

    [Fact]
    public void PendingStepsGoInBatches()
    {
        using var server = new Game.Server();
        var player = Start(server);
        // Steps from booting are confirmed first, so only the two credits below are pending.
        Assert.True(Game.Wait(() => player.PendingTransactions.Count == 0));
        // Sending is capped at one step per processing call.
        TransactionManager.Instance.Set("maxTransactionsUploadPerFrame", 1);
        Game.Credit(Game.Coins, 100);
        Game.Credit(Game.Energy, 10);
        // A single call over two pending steps marks exactly one as Sent.
        TransactionManager.Instance.ProcessAllPendingTransactions();
        Assert.Single(player.PendingTransactions, step => step.Sent);
    }

    [Fact]
    public void UnansweredStepIsSentAgainAfterReconnect()
    {
        using var server = new Game.Server();
        var player = Start(server);
        Game.Credit(Game.Coins, 100);
        // Marking every step Sent makes them look already in flight. The list can empty only if
        // the reconnect sends them again.
        player.PendingTransactions.ForEach(step => step.Sent = true);
        NetworkLayerManager.Instance.Reconnect();
        Assert.True(Game.Wait(() => player.PendingTransactions.Count == 0));
    }

    [Fact]
    public void ConflictRestoresServerData()
    {
        using var server = new Game.Server();
        var player = Start(server);
        Game.Credit(Game.Coins, 100);
        Assert.True(Game.Wait(() => player.PendingTransactions.Count == 0));
        // The confirmed coin value and both ids are saved, to check that the restore returns
        // exactly these.
        long coins = player.GetItemValue(Game.Coins);
        string guestId = player.GuestId, playerId = player.PlayerId;
        // A timestamp of 1 makes the device's data older than the server's. Coins are then
        // overwritten to 7 locally only.
        player.ServerTimestamp = 1;
        player.UpdateItem(new TransactionStep(TransactionStepType.Overwrite, Game.Coins, 7));

        // Restoring brings back the server's coins while keeping the guest and player ids.
        Conflict().RestoreFromServerData();
        Assert.True(Game.Wait(() => player.GetItemValue(Game.Coins) == coins));
        Assert.Equal(guestId, player.GuestId);
        Assert.Equal(playerId, player.PlayerId);
    }

    [Fact]
    public void ConflictKeepsLocalData()
    {
        using var server = new Game.Server();
        var player = Start(server);
        // This also waits for a real server timestamp, so setting it to 1 below is a true step
        // back.
        Assert.True(Game.Wait(() => player.PendingTransactions.Count == 0 && player.ServerTimestamp > 0));
        player.ServerTimestamp = 1;
        Game.SetValue(Game.Coins, 7);

        var popup = Conflict();
        // The intro video ends after the conflict came in, and reveals the splash: the popup stays.
        Signals.Get<RevealSplashLoadingSignal>().Dispatch();
        Assert.True(popup.Get<RectTransform>("contents").gameObject.activeSelf);
        // Keeping local data leaves no pending steps behind. The device's data is then expected to
        // reach the server, which shows as a timestamp above 1.
        popup.KeepLocalData();
        Assert.Empty(player.PendingTransactions);
        Assert.True(Game.Wait(() => NetworkLayerManager.Instance.CanSendPendingInventoryTransactions && player.ServerTimestamp > 1));

        // A restore after the local data won raises RestorePlayerProfileSignal, and coins stay 7
        // because the server now holds them.
        bool restored = false;
        Signals.Get<RestorePlayerProfileSignal>().AddListener(() => restored = true);
        popup.RestoreFromServerData();
        Assert.True(Game.Wait(() => restored));
        Assert.Equal(7, player.GetItemValue(Game.Coins));
    }

    [Fact]
    public void ServerClosingTheLinkDisconnects()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var layer = new AsyncNetworkLayer(net.zenlevel.batman.hog.com.module.ModuleFactory.get(), new HogDispatcher());
        layer.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, ipv6: false);
        using (var link = listener.AcceptTcpClient())
        {
            // ReadByte blocks until the layer has sent something. Disposing the accepted client
            // then closes the link from the server's side.
            link.GetStream().ReadByte();
        }
        // Here the layer advances only through these explicit Update calls, so the wait polls
        // Update until the state reads Disconnected.
        Assert.True(Game.Wait(() => { layer.Update(); return layer.State == AsyncNetworkState.Disconnected; }, 3));
        listener.Stop();
    }

    [Fact]
    public void RetriesWithoutServer()
    {
        Start(null);
        int exceptions = 0;
        // Every logged exception is counted; failed connection attempts must log none.
        Application.logMessageReceived += (message, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        // A condition that never holds turns Game.Wait into a fixed delay of 2 in which retries
        // can happen.
        Game.Wait(() => false, 2);
        Assert.Equal(0, exceptions);
        Assert.NotEqual(LoginStatus.Succeded, NetworkLayerManager.Instance.Login);
        // At least three reconnect attempts must have been made in that time.
        Assert.True(NetworkLayerManager.Instance.Get<int>("reconnectRetryAmount") >= 3);
    }
}

// Transactions through TransactionManager change the player's profile, which is saved in the save folder and read back
// as the next start reads it; a debit the balance cannot cover changes nothing; on a data conflict the player may
// keep the device's data, which then replaces the server's.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Network;

public class TransactionTests : System.IDisposable
{
    /// <summary>The game's listeners go with the test, so no later test hears them.</summary>
    public void Dispose() { TestKit.Reset(); }

    const int Coins = 4, Gems = 5, Energy = 6;

    [Fact]
    public void TransactionIsSavedAndReloaded()
    {
        Boot.Game();
        var player = ModelManager.Instance.Player;
        int queued = player.PendingTransactions.Count;
        var t = new Transaction();
        t.Debits.Add(new TransactionElement(Coins, 30));
        t.Credits.Add(new TransactionElement(Gems, 10));
        t.Overwrites.Add(new TransactionElement(Energy, 7));
        Assert.True(TransactionManager.Instance.AttemptTransaction(t));

        var reloaded = PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase);
        Assert.Equal(new long[] { 70, 10, 7 }, new[] { Coins, Gems, Energy }.Select(id => reloaded.GetItemValue(id)));
        var steps = reloaded.PendingTransactions.Skip(queued).ToList();
        Assert.Equal(new[] { TransactionStepType.Remove, TransactionStepType.Add, TransactionStepType.Overwrite }, steps.Select(s => s.Type));
        Assert.Equal(Enumerable.Range(queued + 1, 3).Select(i => (long)i), steps.Select(s => s.TransactionId));
    }

    [Fact]
    public void DebitsBeyondBalanceChangeNothing()
    {
        Boot.Game();
        var player = ModelManager.Instance.Player;
        int queued = player.PendingTransactions.Count, failed = 0;
        Signals.Get<TransactionFailedSignal>().AddListener(t => failed++);
        var twice = new Transaction();
        twice.Debits.Add(new TransactionElement(Coins, 60));
        twice.Debits.Add(new TransactionElement(Coins, 60));
        twice.Credits.Add(new TransactionElement(Gems, 1));
        var missing = new Transaction();
        missing.Debits.Add(new TransactionElement(Gems, 1));

        Assert.False(TransactionManager.Instance.AttemptTransaction(twice));
        Assert.False(TransactionManager.Instance.AttemptTransaction(missing));
        Assert.Equal(2, failed);
        Assert.Equal(100, player.GetItemValue(Coins));
        Assert.False(player.HasItem(Gems));
        Assert.Equal(queued, PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase).PendingTransactions.Count);
    }

    [Fact]
    public void ConflictKeepsLocalData()
    {
        using (var server = new Boot.Server())
        {
            Boot.Game();
            server.Connect();
            var player = ModelManager.Instance.Player;
            Assert.True(Boot.Wait(() => player.PendingTransactions.Count == 0 && player.ServerTimestamp > 0));
            player.ServerTimestamp = 1;
            var local = new Transaction();
            local.Overwrites.Add(new TransactionElement(Coins, 7));
            TransactionManager.Instance.AttemptTransaction(local);

            var popupObject = new GameObject("PlayerDataConflictPopup");
            popupObject.SetActive(false);
            var popup = popupObject.AddComponent<PlayerDataConflictPopupController>()
                .Set("contents", new GameObject("Contents").AddComponent<RectTransform>())
                .Set("latest", new GameObject("Latest").AddComponent<RectTransform>())
                .Set("transition", popupObject.AddComponent<BasicScreenTransition>())
                .Set("serverTimestamp", new GameObject("Server").AddComponent<Text>())
                .Set("localTimestamp", new GameObject("Local").AddComponent<Text>());
            popupObject.SetActive(true);
            NetworkLayerManager.Instance.Reconnect();
            var contents = popup.Get<RectTransform>("contents").gameObject;
            Assert.True(Boot.Wait(() => contents.activeSelf));
            popup.KeepLocalData();
            Assert.Empty(player.PendingTransactions);
            Assert.True(Boot.Wait(() => NetworkLayerManager.Instance.CanSendPendingInventoryTransactions && player.ServerTimestamp > 1));

            bool restored = false;
            Callback onRestored = () => restored = true;
            Signals.Get<RestorePlayerProfileSignal>().AddListener(onRestored);
            popup.RestoreFromServerData();
            Assert.True(Boot.Wait(() => restored));
            Signals.Get<RestorePlayerProfileSignal>().RemoveListener(onRestored);
            Assert.Equal(7, player.GetItemValue(Coins));
        }
    }
}

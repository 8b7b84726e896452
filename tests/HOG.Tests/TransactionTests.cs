// Transactions through TransactionManager change the player's profile, which is saved in the save folder and read back
// as the next start reads it; a debit the balance cannot cover changes nothing.
using System.Linq;
using Xunit;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;

public class TransactionTests
{
    /// <summary>
    /// These aliases give the shared test item ids short names for this class.
    /// </summary>
    const int Coins = Game.Coins, Gems = Game.Gems, Energy = Game.Energy;

    [Fact]
    public void TransactionIsSavedAndReloaded()
    {
        Game.Boot();
        var player = ModelManager.Instance.Player;
        // Boot may already queue transactions, so only the steps after this count belong to this
        // test.
        int queued = player.PendingTransactions.Count;
        var t = new Transaction();
        t.Debits.Add(new TransactionElement(Coins, 30));
        t.Credits.Add(new TransactionElement(Gems, 10));
        t.Overwrites.Add(new TransactionElement(Energy, 7));
        // One transaction debits 30 coins, credits 10 gems and overwrites energy with 7.
        Assert.True(TransactionManager.Instance.AttemptTransaction(t));

        // The profile is read back from the save folder, not from memory. The 100 coins set up by
        // Boot become 70, gems go from none to 10, and energy is 7.
        var reloaded = PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase);
        Assert.Equal(new long[] { 70, 10, 7 }, new[] { Coins, Gems, Energy }.Select(id => reloaded.GetItemValue(id)));
        var steps = reloaded.PendingTransactions.Skip(queued).ToList();
        // Each element becomes one saved step, with debits first, then credits, then overwrites.
        Assert.Equal(new[] { TransactionStepType.Remove, TransactionStepType.Add, TransactionStepType.Overwrite }, steps.Select(s => s.Type));
        // Each step takes the next transaction id. With two queued, for example, the new ids are
        // 3, 4 and 5.
        Assert.Equal(Enumerable.Range(queued + 1, 3).Select(i => (long)i), steps.Select(s => s.TransactionId));
    }

    [Fact]
    public void DebitsBeyondBalanceChangeNothing()
    {
        Game.Boot();
        var player = ModelManager.Instance.Player;
        int queued = player.PendingTransactions.Count, failed = 0;
        Signals.Get<TransactionFailedSignal>().AddListener(t => failed++);
        // Each 60-coin debit fits alone, but together they need 120 of the 100 coins. The whole
        // transaction must fail, including its gem credit.
        var twice = new Transaction();
        twice.Debits.Add(new TransactionElement(Coins, 60));
        twice.Debits.Add(new TransactionElement(Coins, 60));
        twice.Credits.Add(new TransactionElement(Gems, 1));
        var missing = new Transaction();
        // This debits gems from a player who holds none.
        missing.Debits.Add(new TransactionElement(Gems, 1));

        Assert.False(TransactionManager.Instance.AttemptTransaction(twice));
        Assert.False(TransactionManager.Instance.AttemptTransaction(missing));
        Assert.Equal(2, failed);
        Assert.Equal(100, player.GetItemValue(Coins));
        Assert.False(player.HasItem(Gems));
        // Neither failed transaction may add a step to the saved queue.
        Assert.Equal(queued, PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase).PendingTransactions.Count);
    }

    [Fact]
    public void OverriddenProfileKeepsItsItemsForTheNextTransaction()
    {
        Game.Boot();
        var player = ModelManager.Instance.Player;
        // The profile is replaced with a copy of its own data. The next transaction must still
        // find the 100 coins and save 70.
        player.Override(player.GetPlayerProfileDataCopy(true));
        Assert.Equal(100, player.GetItemValue(Coins));

        var t = new Transaction();
        t.Debits.Add(new TransactionElement(Coins, 30));
        Assert.True(TransactionManager.Instance.AttemptTransaction(t));
        Assert.Equal(70, PlayerProfile.Retrieve(ModelManager.Instance.ItemDatabase).GetItemValue(Coins));
    }
}

// Timers: the next chapter's timer blocker on the story map, counted by TimerManager, shortened by a rewarded ad once
// one is ready and a token is held, and skipped with hard currency priced by the skip cost curve.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Storymap;

/// <summary>
/// Each test starts from its own Game.Boot, so no state set here carries from one test to the next.
/// </summary>
public class TimerTests
{
    /// <summary>The next chapter locked by an hour's timer, its skip costing a gem a minute left.</summary>
    static Unlock TimedChapter()
    {
        Game.Boot();
        // Item 111 is a chapter unlock whose timer runs 3600 seconds, one hour.
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 3600);
        StoryMapTests.NextChapters(unlock);
        // The skip cost curve maps minutes left to gems at two points, 0 to 0 and 60 to 60, which
        // makes the cost one gem for each minute left.
        var curve = new ReorderableListKeyValueInt();
        curve.Items.Add(new KeyValueIntEntry().Set("key", 0).Set("value", 0));
        curve.Items.Add(new KeyValueIntEntry().Set("key", 60).Set("value", 60));
        ConfigManager.Instance.ChapterTimerSkipCostCurve.Set("minutesVsCost", curve);
        return unlock;
    }

    [Fact]
    public void TimerBlockerCountsDownAndASkipUnlocksOnlyWhenPaid()
    {
        var unlock = TimedChapter();
        // Item 120 is the ad token, and the player is given one of it.
        Game.Item<AdToken>(120, "ad_token_timer", "placementId", "rewardedVideo");
        Game.SetValue(120, 1);
        // A 600-second discount takes ten minutes off the timer for each ad. Both paying and
        // non-paying users draw the token for that discount from item 120.
        ConfigManager.Instance.AdConfig.Set("timerDiscountInSec", 600).Get<List<AdRestrictionConfigEntry>>("restrictions")
            .Add(new AdRestrictionConfigEntry().Set("feature", AdFeature.TimerDiscount).Set("nonPayingUserItem", 120).Set("payingUserItem", 120));
        var card = StoryMapTests.Map().Get<StoryMapChapterComponent>("storyMapChapter");
        Assert.Equal(StorybeatChapterState.TimerBlocker, card.Get<StorybeatChapterState>("currentState"));

        // Fifty frames of 0.05 s advance 2.5 s, so the one-hour timer is expected to read
        // 00:59:57.
        card.ClickChapterbeat();
        EngineLoop.Run(() => false, 0.05f, 50);
        Assert.Equal("00:59:57", card.Get<Text>("timerLabel").text);

        // No gems have been given yet, so this skip must leave the timer running.
        card.PurchaseBlocker();
        EngineLoop.Run(() => false, 0.05f, 40);
        Assert.False(unlock.Timer.IsDone);

        // The start time is kept so the failed ad can be shown to leave the timer unmoved.
        long started = unlock.Timer.StartTimeInMs;
        var watched = new List<AdDisplayStatus>();
        Signals.Get<AdWatchedSignal>().AddListener(watched.Add);
        // The ad is not ready yet. The expected result is a FailedToLoadNoFill status, an
        // unchanged timer, the token still held and the no-ads text key on the label.
        card.ReduceTimerWithAd();
        EngineLoop.Frame(0.05f);
        Assert.Equal(new[] { AdDisplayStatus.FailedToLoadNoFill }, watched);
        Assert.Equal(started, unlock.Timer.StartTimeInMs);
        Assert.Equal(1, Game.Value(120));
        Assert.Equal("chapter.blocker.no.ads.available", card.Get<VideoAdTimerComponent>("videoAdTimer").Get<Text>("videoAdMoreIn").text);

        // Once the ad is ready, one watch spends the token. It cuts ten minutes from the roughly
        // 59:55 left, so between 49 and 50 minutes remain.
        Advertisement.TestAdReady = true;
        card.ReduceTimerWithAd();
        EngineLoop.Frame(0.05f);
        Assert.Equal(0, Game.Value(120));
        Assert.InRange(unlock.Timer.TimeRemaining.TotalMinutes, 49, 50);

        // Without a token no ad is asked for.
        started = unlock.Timer.StartTimeInMs;
        card.ReduceTimerWithAd();
        Assert.Equal(AdDisplayStatus.NoMoreAds, watched.Last());
        Assert.Equal(started, unlock.Timer.StartTimeInMs);

        // With 100 gems the skip goes through. About 49 minutes are left at this point, so the
        // cost is 49 gems and 51 remain. The unlock item is then set to 1.
        Game.SetValue(Game.Gems, 100);
        card.PurchaseBlocker();
        EngineLoop.Run(() => unlock.Timer.IsDone, 0.05f, 200);
        Assert.Equal(51, Game.Value(Game.Gems));
        Assert.Equal(1, Game.Value(unlock.Id));
    }

    [Fact]
    public void SkipFailingMidFlightGivesInputBack()
    {
        var unlock = TimedChapter();
        // The screen blocker gets a CanvasGroup and sits under the UIManager. Its active flag
        // shows whether input is currently being held back.
        var blocker = ScreenKit.Build<ScreenBlocker>(b => b.gameObject.AddComponent<CanvasGroup>(), UIManager.Instance.transform);
        var card = StoryMapTests.Map().Get<StoryMapChapterComponent>("storyMapChapter");
        card.ClickChapterbeat();
        Game.SetValue(Game.Gems, 100);

        // Starting the skip turns the blocker on at once. The gems are then taken away before the
        // next frames run, so the charge made mid-flight has nothing to draw on.
        card.PurchaseBlocker();
        Assert.True(blocker.gameObject.activeSelf);
        Game.SetValue(Game.Gems, 0);
        EngineLoop.Run(() => false, 0.05f, 100);

        // After the failure the blocker must be off again, which gives input back, and the chapter
        // must still be locked.
        Assert.False(blocker.gameObject.activeSelf);
        Assert.False(unlock.Timer.IsDone);
    }

    [Fact]
    public void StartedTimerOutlivesARestart()
    {
        Game.Boot();
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 3600);
        // The start time returned by StartTimer is the value the restored timer has to match.
        long start = TimerManager.Instance.StartTimer(unlock).StartTimeInMs;

        Game.Restart();
        // After the restart the same unlock is declared again and the TimerManager is initialized
        // once more. Timer 111 must keep the first run's start time and still be running.
        Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 3600);
        TimerManager.Instance.Initialize();

        var timer = TimerManager.Instance.GetTimer(111);
        Assert.Equal(start, timer.StartTimeInMs);
        Assert.Equal(TimerState.Running, timer.State);
    }

    [Fact]
    public void DailyRewardLeftForAMonthPaysEveryDayMissed()
    {
        Game.Boot();
        // Pack 140 pays 10 coins on a scheduled timer of 86400 seconds, one day. The idsList
        // registers it as a timed reward.
        Game.Item<TimedItemPack>(140, "daily_coins", "packageContents", Game.Values(Game.Coins, 10), "timerDurationInSec", 86400, "timerType", TimerType.Scheduled);
        ConfigManager.Instance.TimedRewards.Set("idsList", new[] { 140 });
        long coins = Game.Value(Game.Coins);
        // The day's timer as the profile saved it when the player last played, 30 days and a minute ago.
        var saved = new Transaction { Inventory = PlayerInventoryType.Timers };
        // The timer's start time is written as the value of item 140 in the Timers inventory. It
        // is set 30 × 86,400,000 ms plus 60,000 ms before now.
        saved.Overwrites.Add(new TransactionElement(140, TimerManager.Instance.CurrentTimeInMs - 30L * 86400000 - 60000));
        Assert.True(TransactionManager.Instance.AttemptTransaction(saved));

        TimerManager.Instance.Initialize();

        // Thirty whole days have passed, plus a minute that does not complete a 31st. At 10 coins
        // a day that pays 300 coins.
        Assert.Equal(coins + 300, Game.Value(Game.Coins));
    }

    [Fact]
    public void FinishedAnalysisIsBoughtWithItsCosts()
    {
        Game.Boot();
        ScreenKit.FlyingElements();
        // This analysis unlock's timer lasts one second and costs 30 coins to buy.
        var unlock = Game.Item<Unlock>(100, "unlock_analysis", "unlockTimerType", UnlockTimerType.Analysis, "timerDurationInSec", 1, "costs", Game.Values(Game.Coins, 30));
        TimerManager.Instance.StartTimer(unlock);
        // Up to 30 frames of 0.1 s, three seconds in all, give the one-second timer time to
        // finish.
        EngineLoop.Run(() => unlock.Timer.IsDone, 0.1f, 30);
        long coins = Game.Value(Game.Coins);
        var popup = ScreenKit.Screen<AnalysisPopupController>("AnalysisPopup");
        bool bought = false;
        // The dialog's callback sets bought. The test later waits on that flag, which shows the
        // purchase completed.
        UIManager.Instance.OpenDialog("AnalysisPopup", new UnlockDialogProperties(unlock, () => bought = true));

        popup.OnBuyButtonClicked();
        EngineLoop.Run(() => bought, 0.05f, 100);

        Assert.Equal(1, Game.Value(unlock.Id));
        // Coins are read after the timer is done, so the drop of exactly 30 is the analysis's cost
        // alone.
        Assert.Equal(coins - 30, Game.Value(Game.Coins));
        Assert.True(bought);
    }
}

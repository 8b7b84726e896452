// Rewarded ads behind the ad stand-in (no ad ready unless the test says so), in a game started from the host's Init
// scene: an ad that takes time off an unlock's timer, and the overlay the chapter card shows without one.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;

public class AdTests : IDisposable
{
    const int Token = 200, Blocker = 201;

    public void Dispose() { TestKit.Reset(); }

    [Fact]
    public void TimerDiscountNeedsAReadyAdAndAToken()
    {
        LoadingTests.Boot();
        var db = ModelManager.Instance.ItemDatabase;
        var token = ScriptableObject.CreateInstance<AdToken>().Set("itemName", "ad_token").Set("type", ItemType.AdToken).Set("placementId", "rewardedVideo");
        token.Id = Token;
        db.AddItem(token);
        var unlock = ScriptableObject.CreateInstance<Unlock>().Set("itemName", "chapter_blocker").Set("type", ItemType.Unlock);
        unlock.Id = Blocker;
        db.AddItem(unlock);
        ConfigManager.Instance.AdConfig.Set("timerDiscountInSec", 600).Set("restrictions", new List<AdRestrictionConfigEntry>
        {
            new AdRestrictionConfigEntry().Set("feature", AdFeature.TimerDiscount).Set("nonPayingUserItem", Token).Set("payingUserItem", Token),
        });
        var credit = new Transaction();
        credit.Credits.Add(new TransactionElement(Token, 1));
        Assert.True(TransactionManager.Instance.AttemptTransaction(credit));
        var timer = TimerManager.Instance.StartTimer(Blocker, 3600, TimerType.ChapterUnlockBlocker, false);
        long start = timer.StartTimeInMs;
        var watched = new List<AdDisplayStatus>();
        Signals.Get<AdWatchedSignal>().AddListener(watched.Add);

        AdManager.Instance.ShowAdToDiscountTimer(unlock);
        EngineLoop.Frame(1f / 60f);
        Assert.Equal(new[] { AdDisplayStatus.FailedToLoadNoFill }, watched);
        Assert.Equal(start, timer.StartTimeInMs);
        Assert.Equal(1, ModelManager.Instance.Player.GetItemValue(Token));
        // The chapter card's overlay without an ad.
        var overlay = new GameObject("NoAds").AddComponent<VideoAdTimerComponent>().Set("videoAdMoreIn", new GameObject("Text").AddComponent<Text>());
        overlay.Setup(AdManager.Instance.AdTokenItem, hasReachedCap: false, isChapterBlocker: !Advertisement.IsReady(), capLocaString: "chapter.blocker.no.ads.available");
        Assert.Equal("chapter.blocker.no.ads.available", overlay.Get<Text>("videoAdMoreIn").text);

        Advertisement.TestAdReady = true;
        AdManager.Instance.ShowAdToDiscountTimer(unlock);
        EngineLoop.Frame(1f / 60f);
        Assert.Equal(AdDisplayStatus.Rewarded, watched[1]);
        Assert.Equal(start - 600 * 1000, timer.StartTimeInMs);
        Assert.Equal(0, ModelManager.Instance.Player.GetItemValue(Token));

        AdManager.Instance.ShowAdToDiscountTimer(unlock);
        Assert.Equal(AdDisplayStatus.NoMoreAds, watched[2]);
        Assert.Equal(start - 600 * 1000, timer.StartTimeInMs);
    }
}

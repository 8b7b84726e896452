// Rewarded ads behind the ad stand-in, no ad ready: the story map's chapter card asks for an ad to shorten its timer
// blocker (the ready ad is TimerTests'), in a game started from the host's Init scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;

public class AdTests : GameTest
{
    [Fact]
    public void TimerDiscountWithoutAReadyAdLeavesTheTimer()
    {
        Game.Boot();
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 3600);
        StoryMapTests.NextChapters(unlock);
        Game.Item<AdToken>(120, "ad_token_timer", "placementId", "rewardedVideo");
        Game.SetValue(120, 1);
        ConfigManager.Instance.AdConfig.Set("timerDiscountInSec", 600).Get<List<AdRestrictionConfigEntry>>("restrictions")
            .Add(new AdRestrictionConfigEntry().Set("feature", AdFeature.TimerDiscount).Set("nonPayingUserItem", 120).Set("payingUserItem", 120));
        var card = StoryMapTests.Map().Get<StoryMapChapterComponent>("storyMapChapter");
        card.ClickChapterbeat();
        EngineLoop.Frame(0.05f);
        long started = unlock.Timer.StartTimeInMs;
        var watched = new List<AdDisplayStatus>();
        Signals.Get<AdWatchedSignal>().AddListener(watched.Add);

        card.ReduceTimerWithAd();
        EngineLoop.Frame(0.05f);
        Assert.Equal(new[] { AdDisplayStatus.FailedToLoadNoFill }, watched);
        Assert.Equal(started, unlock.Timer.StartTimeInMs);
        Assert.Equal(1, Game.Value(120));
        Assert.Equal("chapter.blocker.no.ads.available", card.Get<VideoAdTimerComponent>("videoAdTimer").Get<Text>("videoAdMoreIn").text);

        // Without a token no ad is asked for.
        Game.SetValue(120, 0);
        card.ReduceTimerWithAd();
        Assert.Equal(AdDisplayStatus.NoMoreAds, watched[1]);
        Assert.Equal(started, unlock.Timer.StartTimeInMs);
    }
}

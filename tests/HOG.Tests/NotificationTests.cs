// Notifications: flags kept in the Notifications inventory through transactions, shown as the navigation bar's badge,
// and the story notification that pops up once the next beat's unlock becomes affordable.
using Source.Zenlevel.HOG.UI.Metagame;
using Xunit;
using Zenlevel.HOG.Chapters;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.NotificationSystem;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI.Metagame;

public class NotificationTests
{
    [Fact]
    public void QuestBadgeAppearsAndClears()
    {
        Game.Boot();
        var quest = Game.Item<Quest>(140, "quest_find");
        quest.Character = Game.Item<Character>(141, "detective");
        // The navigation bar from the story map tests is built, and its quests button is the one
        // whose badge is watched.
        var button = StoryMapTests.Navbar().Get<System.Collections.Generic.List<NavigationBarItemComponent>>("navigationButtons")
            .Find(b => b.Destination == NavbarDestination.Quests);
        Assert.False(button.NotificationIcon.gameObject.activeSelf);

        // Unlocking the quest stores NotificationType.New as a long under the quest's id in the
        // player's Notifications inventory and shows the badge with "!"; claiming it sets the type
        // back to None and hides the badge.
        Signals.Get<QuestStateSetSignal>().Dispatch(quest, QuestState.Unlocked);
        Assert.True(button.NotificationIcon.gameObject.activeSelf);
        Assert.Equal("!", button.NotificationText.text);
        Assert.Equal((long)NotificationType.New, Zenlevel.HOG.Model.ModelManager.Instance.Player.GetItemValue(quest.Id, PlayerInventoryType.Notifications));

        Signals.Get<QuestStateSetSignal>().Dispatch(quest, QuestState.Claimed);
        Assert.False(button.NotificationIcon.gameObject.activeSelf);
        Assert.Equal(NotificationType.None, NotificationManager.Instance.GetNotification(quest.Id).NotificationType);
    }

    [Fact]
    public void StoryNotificationPopsUpOnceTheNextUnlockIsAffordable()
    {
        Game.Boot();
        // The unlock costs 150 coins and is tied to a new beat on the first location of chapter 1;
        // the player starts with 100, so it is not affordable until the credit below.
        var unlock = Game.Item<Unlock>(100, "unlock_beat2", "costs", Game.Values(Game.Coins, 150));
        Chapter chapter;
        Zenlevel.HOG.Model.ModelManager.Instance.ItemDatabase.TryGetItemById(Game.Chapter1, out chapter);
        chapter.StoryBeats.Items.Add(new StoryBeat().Set("location", Game.Location1).Set("isUnlockedBy", unlock.Id));
        Game.SetValue(Game.Chapter1, 1);
        Game.SetValue(Game.Coins, 100);
        ChapterNotificationRelay.Instance.CreateStoryBeatUnlockListener();
        var popup = ScreenKit.Screen<NotificationPopupDialogController>("NotificationPopupDialog");

        // Crediting 60 coins brings the balance to 160, at or over the cost of 150, which the test
        // expects to open the popup and mark the unlock New.
        var coins = new Transaction();
        coins.Credits.Add(new TransactionElement(Game.Coins, 60));
        TransactionManager.Instance.AttemptTransaction(coins);

        Assert.True(popup.IsVisible);
        Assert.Equal(NotificationType.New, NotificationManager.Instance.GetNotification(unlock.Id).NotificationType);
        popup.Accept();
        Assert.False(popup.IsVisible);
        // Buying the unlock succeeds with 160 coins and clears its notification.
        Assert.True(unlock.Purchase());
        Assert.Equal(NotificationType.None, NotificationManager.Instance.GetNotification(unlock.Id).NotificationType);
    }
}

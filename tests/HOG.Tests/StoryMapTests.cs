// The story map: its beat tiles, their blockers and the next chapter's card, on the game as the host starts it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.DownloadManager;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Storymap;

/// <summary>
/// Drives the story map and chapter screens on the game that Game.Boot sets up. Map, Navbar and
/// NextChapters build the dialogs, the navigation bar and extra chapters, and the tests click
/// tiles, chapter cards and download buttons, then run frames until a beat state, a download block
/// or a timer settles. Items, beats and chapters are added before Map is called, and Navbar comes
/// after Map where navigation is needed. Tiles are read by index from the map's storymapComponents
/// list.
/// </summary>
public class StoryMapTests
{
    /// <summary>
    /// Id of the first chapter NextChapters adds; each later one adds 2, so the second is 112.
    /// </summary>
    public const int Chapter2 = 110;

    /// <summary>The story map dialog as its prefab holds it, with the flying icons' panel, opened on the selected chapter.</summary>
    public static StoryMapDialogController Map()
    {
        ScreenKit.FlyingElements();
        var map = ScreenKit.Tab<StoryMapDialogController>("StoryMapDialog", m =>
        {
            // Adds a Button to the beat template's registry object and gives the chapter template
            // four empty download icon sprites.
            m.Get<StoryMapComponent>("templateStorybeat").Get<UIRegistryComponent>("uiRegistryComponent").gameObject.AddComponent<Button>();
            m.Get<StoryMapChapterComponent>("templateChapter").Set("downloadButtonIconPrefabs", new Sprite[4]);
        });
        UIManager.Instance.OpenDialog("StoryMapDialog");
        // One frame of 0.1 s after opening lets the dialog build its tiles before they are read.
        EngineLoop.Frame(0.1f);
        return map;
    }

    /// <summary>The navigation bar, one button per destination, each opening its screen.</summary>
    public static NavigationPanelController Navbar()
    {
        // The index of each entry is cast to NavbarDestination, so entry i is the screen for
        // destination i and the order must follow that enum.
        var screens = new[] { "StoryMapDialog", "ShopDialog", "QuestListDialog", "SceneSelectionDialog", "SettingsDialog", "ChapterSelectionDialog", "CharacterDialog" };
        var navbar = ScreenKit.Screen<NavigationPanelController>("PanelMainNavi", n =>
        {
            n.Get<NavigationBarItemComponent>("navigationBarItemComponentPrefab").gameObject.AddComponent<UIRegistryComponent>();
            for (int i = 0; i < screens.Length; i++)
                n.Get<NavbarConfigList>("navbarConfig").Items.Add(new NavbarConfigListEntry().Set("destination", (NavbarDestination)i).Set("screen", screens[i]));
        });
        UIManager.Instance.ShowPanel("PanelMainNavi");
        EngineLoop.Frame(0.1f);
        return navbar;
    }

    public static StoryMapComponent Tile(StoryMapDialogController map, int index)
    {
        // Index 0 is the selected chapter's first beat; 1 is the beat the tests add to chapter 1.
        return map.Get<List<StoryMapComponent>>("storymapComponents")[index];
    }

    /// <summary>Chapters after chapter 1 (110, 112, ...), each locked by its unlock, their download blocks registered as at
    /// start; the player done with chapter 1 and on its map.</summary>
    public static void NextChapters(params Unlock[] unlocks)
    {
        // unlocks[i] locks chapter 110 + 2i, named chapter(i + 2): with two unlocks, 110 is
        // chapter2 and 112 is chapter3.
        for (int i = 0; i < unlocks.Length; i++)
        {
            var beats = new ReorderableListStoryBeat();
            // Only the first added chapter's beat gets Location1; later beats have location 0.
            beats.Items.Add(new StoryBeat().Set("location", i == 0 ? Game.Location1 : 0).Set("storyFSM", "story_chapter" + (i + 2) + "_1"));
            Game.Add(new Chapter(Chapter2 + 2 * i, "chapter" + (i + 2)), Chapter2 + 2 * i, "chapter" + (i + 2), "storyBeats", beats, "unlockItem", unlocks[i].Id);
            ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters.Items.Add(new ChapterListEntry().Set("chapter", Chapter2 + 2 * i));
        }
        // Runs after the chapters are added, so each of them gets a download block for
        // GetChapterBlock to find.
        HOGDownloadManager.SetupChapterDownloadAutomation();
        Game.SetValue(Game.Chapter1, 1);
        ChaptersConfig.SetSelectedChapter(Chapter1());
    }

    [Fact]
    public void BeatUnlockedWithCoinsIsPlayable()
    {
        Game.Boot();
        var unlock = Game.Item<Unlock>(100, "unlock_beat2", "costs", Game.Values(Game.Coins, 30));
        var chapter = Chapter1();
        chapter.StoryBeats.Items.Add(new StoryBeat().Set("location", Game.Location1).Set("storyFSM", "story_chapter1_2").Set("isUnlockedBy", unlock.Id));
        Game.SetValue(Game.Chapter1, 1);
        // Coins are read before the click, so the check after it is the 30-coin cost.
        long coins = Game.Value(Game.Coins);
        var tile = Tile(Map(), 1);
        Assert.Equal(StorybeatState.PurchaseBlocker, tile.Get<StorybeatState>("currentStoryBeatState"));

        tile.ClickStorybeat();
        // Up to 400 frames of 0.05 s, 20 seconds, for the paid unlock to turn the tile to Play.
        EngineLoop.Run(() => tile.Get<StorybeatState>("currentStoryBeatState") == StorybeatState.Play, 0.05f, 400);

        Assert.Equal(coins - 30, Game.Value(Game.Coins));
        Assert.Equal(StorybeatState.Play, tile.Get<StorybeatState>("currentStoryBeatState"));
        tile.ClickStorybeat();
        Assert.Equal(Game.Location1, GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId);
    }

    [Fact]
    public void UnlockingAChapterDownloadsTheOneAfterInTheBackground()
    {
        Game.Boot();
        // A chapter unlock with a one-second timer.
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 1);
        NextChapters(unlock, Game.Item<Unlock>(113, "unlock_chapter3"));
        var card = Map().Get<StoryMapChapterComponent>("storyMapChapter");
        // The first click starts the unlock; chapter 2's block is then downloaded directly, and
        // the card waits on the timer.
        card.ClickChapterbeat();
        var block = HOGDownloadManager.GetChapterBlock(Chapter2);
        block.StartDownload(false);
        Assert.True(EngineLoop.Run(() => block.IsDownloaded, 0.05f, 200));
        Assert.Equal(StorybeatChapterState.TimerBlocker, card.Get<StorybeatChapterState>("currentState"));
        // Waits up to 3 seconds for the timer; chapter 3's download has still not started.
        EngineLoop.Run(() => unlock.Timer.IsDone, 0.1f, 30);
        var next = HOGDownloadManager.GetChapterBlock(Chapter2 + 2);
        Assert.False(next.IsDownloading);

        // The click after the timer is done gives the unlock value 1 and lets chapter 3 (112)
        // download.
        card.ClickChapterbeat();
        EngineLoop.Run(() => next.IsDownloaded, 0.05f, 200);

        Assert.Equal(1, Game.Value(unlock.Id));
        Assert.True(next.IsDownloaded);
    }

    [Fact]
    public void ClosedChapterUnlockPopupLeavesTheUnlockToThePlayer()
    {
        Game.Boot();
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2", "unlockTimerType", UnlockTimerType.Chapter, "timerDurationInSec", 2);
        // Starts the unlock's timer directly, then opens the popup on that unlock with 2.
        var timer = TimerManager.Instance.StartTimer(unlock);
        var popup = ScreenKit.Screen<ChapterUnlockPopupController>("ChapterUnlockPopup");
        UIManager.Instance.OpenDialog("ChapterUnlockPopup", new ChapterUnlockDialogProperties(unlock, 2));
        EngineLoop.Run(() => false, 0.1f, 3);

        popup.Close();
        EngineLoop.Run(() => !popup.gameObject.activeSelf, 0.1f, 50);
        // Waits up to 4 seconds for the timer to stop; the timer ends done while the unlock value
        // stays 0.
        EngineLoop.Run(() => timer.State != TimerState.Running, 0.1f, 40);

        Assert.Equal(0, Game.Value(unlock.Id));
        Assert.True(unlock.Timer.IsDone);
    }

    [Fact]
    public void TrustBlockerSendsThePlayerToTheQuests()
    {
        Game.Boot();
        var detective = Game.Item<Character>(141, "detective");
        // Trust level 150 belongs to the detective; the unlock needs one of item 150, which the
        // player lacks.
        Game.Item<TrustLevel>(150, "trust_detective_2", "characterId", detective.Id);
        var unlock = Game.Item<Unlock>(100, "unlock_beat2", "preRequisites", Game.Values(150, 1));
        Chapter1().StoryBeats.Items.Add(new StoryBeat().Set("location", Game.Location1).Set("isUnlockedBy", unlock.Id));
        Game.SetValue(Game.Chapter1, 1);
        // Starts at None, so a click that dispatches nothing fails the Quests assertion.
        var sent = NavbarDestination.None;
        Signals.Get<NavigateToScreenSignal>().AddListener(d => sent = d);
        var tile = Tile(Map(), 1);
        Assert.Equal(StorybeatState.TrustBlocker, tile.Get<StorybeatState>("currentStoryBeatState"));

        tile.ClickStorybeat();

        Assert.Equal(NavbarDestination.Quests, sent);
        Assert.Equal(0, Game.Value(unlock.Id));
    }

    [Fact]
    public void NextChapterDownloadsFromTheCdnAndOpens()
    {
        Game.Boot();
        var unlock = Game.Item<Unlock>(111, "unlock_chapter2");
        NextChapters(unlock);
        // Chapter 2 starts unlocked, so only its download keeps it closed.
        Game.SetValue(unlock.Id, 1);
        var map = Map();
        var card = map.Get<StoryMapChapterComponent>("storyMapChapter");
        var block = HOGDownloadManager.GetChapterBlock(Chapter2);
        Assert.False(block.IsDownloadedOrCached);

        card.Get<Button>("downloadButton").onClick.Invoke();
        EngineLoop.Run(() => block.IsDownloaded, 0.05f, 400);

        Assert.True(block.IsDownloaded);
        Assert.Equal(StorybeatChapterState.Play, card.Get<StorybeatChapterState>("currentState"));
        // The navigation bar is built only now, after the download and before the click that opens
        // chapter 2.
        Navbar();
        card.ClickChapterbeat();
        EngineLoop.Frame(0.1f);
        Assert.Equal(Chapter2, ChaptersConfig.GetSelectedChapter().Id);
        // The same map now shows chapter 2's first beat at tile 0.
        Assert.Equal("story_chapter2_1", Tile(map, 0).Get<StoryBeat>("storyBeat").StoryFSMAssetName);
    }

    [Fact]
    public void ChapterListDownloadsAChapterAndOpensItsMap()
    {
        Game.Boot();
        var map = Map();
        var list = ScreenKit.Tab<ChapterSelectionDialogController>("ChapterSelectionDialog", d =>
            d.Get<ChapterButtonComponent>("buttonTemplate").Set("downloadButtonIconPrefabs", new Sprite[4]));
        Navbar();
        // Opens the chapter list from the map; button 0 should start as NotDownloaded.
        map.OpenChapterDialog();
        var button = list.Get<List<ChapterButtonComponent>>("chapters")[0];
        Assert.Equal(StorybeatChapterState.NotDownloaded, button.Get<StorybeatChapterState>("currentState"));

        button.Get<Button>("downloadButton").onClick.Invoke();
        EngineLoop.Run(() => button.Get<StorybeatChapterState>("currentState") == StorybeatChapterState.Play, 0.05f, 400);

        Assert.True(button.Get<Button>("chapterButton").interactable);
        // Opening the chapter brings the map back over the list with chapter 1 selected.
        button.OpenChapter();
        Assert.True(map.IsVisible);
        Assert.False(list.IsVisible);
        Assert.Equal(Game.Chapter1, ChaptersConfig.GetSelectedChapter().Id);
    }

    [Fact]
    public void LocationsDialogListsTheChapterLocationsForReplay()
    {
        Game.Boot();
        Map();
        var locations = ScreenKit.Tab<SceneDialogController>("SceneSelectionDialog", d =>
            d.Get<SceneComponent>("scenePrefab").Get<Image>("thumbnail").gameObject.AddComponent<Button>());
        GameSessionVO session = null;
        Signals.Get<StartGameSessionSignal>().AddListener(vo => session = vo);
        Navbar();

        // Opens Locations, leaves for the map, then opens it again; Single then checks that the
        // second opening left one bead and one scene.
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Locations);
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Storymap);
        Signals.Get<NavigateToScreenSignal>().Dispatch(NavbarDestination.Locations);
        Assert.Single(locations.Get<List<ChapterBeadComponent>>("chapterBeads"));
        var scenes = locations.Get<List<SceneComponent>>("scenesComponents");
        Assert.Single(scenes);
        Assert.True(scenes[0].gameObject.activeSelf);
        scenes[0].OpenScene();

        Assert.Equal(Game.Location1, session.LocationItemId);
        Assert.True(session.IsReplay);
    }

    static Chapter Chapter1()
    {
        Chapter chapter;
        // The result of TryGetItemById is ignored, so chapter is null when Game.Chapter1 is not in
        // the database.
        Zenlevel.HOG.Model.ModelManager.Instance.ItemDatabase.TryGetItemById(Game.Chapter1, out chapter);
        return chapter;
    }
}

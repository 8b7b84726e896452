// Plays a hidden-object scene from StartGameSessionSignal to the results dialog, one test per variation family: the
// game booted from the host's Init scene, the location scene and the screens an editor would make built in code.
using System;
using System.Collections.Generic;
using System.Linq;
using HOG.UI.HiddenObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Metagame.Boosters;
using Object = UnityEngine.Object;
using Task = System.Threading.Tasks.Task;

public class HiddenObjectSceneTests
{
    [Fact]
    public void CastPicksTheObjectUnderThePointNotTheOneBeside()
    {
        // The two objects are 1.2 units apart; the point is the screen position of the origin,
        // where near sits.
        var camera = Game.MainCamera();
        var near = Game.HiddenObject("near", new Vector3(0, 0, 0));
        var beside = Game.HiddenObject("beside", new Vector3(1.2f, 0, 0));
        var objects = new HashSet<HiddenObject> { near, beside };
        Vector3 point = camera.WorldToScreenPoint(Vector3.zero);

        Assert.Same(near, HOGInput.Cast(point, 0.1f, objects));
        // Cast only returns members of the set it is given, so with only beside listed the result
        // is null.
        Assert.Null(HOGInput.Cast(point, 0.1f, new HashSet<HiddenObject> { beside }));
        // The filter rules out near, and beside is not under the point, so nothing is returned.
        Assert.Null(HOGInput.Cast(point, 0.1f, objects, o => o != near));
    }

    [Fact]
    public void ModeWithoutScoreItemHasNone()
    {
        // An empty ItemDatabase holds no score item for the mode, and the lookup gives -1.
        Assert.Equal(-1, new GameModeScoreItemConfiguration(ScriptableObject.CreateInstance<ItemDatabase>())[GameModeType.HiddenObject]);
    }

    [Fact]
    public void PoolListingAnObjectTwicePicksItOnce()
    {
        var twice = Game.HiddenObject("twice", Vector3.zero);
        // This asks for 2 easy objects from a pool that lists one object twice.
        var node = ScriptableObject.CreateInstance<MasteryHiddenObjectsNode>().Set("difficulty", HiddenObjectDifficulty.Easy).Set("pick", 2);
        node.Populate(new Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer>
        {
            { HiddenObjectDifficulty.Easy, new HiddenObjectPoolContainer(HiddenObjectDifficulty.Easy, new List<HiddenObject> { twice, twice }) },
        });
        List<HiddenObject> picked = null;

        // The draw runs aside so a draw that never ends fails the test instead of holding the run.
        Assert.True(Task.Run(() => picked = node.GetHiddenObjects()).Wait(2000));
        // Only one distinct object exists, so the draw returns it once, a list shorter than the 2
        // asked for.
        Assert.Equal(new[] { twice }, picked);
    }

    [Fact]
    public void HintPastItsMaxUsesIsNotSpentAgain()
    {
        Scene.Boot();
        // With maxUses 1 and 3 hints held, only the first of three presses is spent, leaving 2.
        Scene.Hint.Set("maxUses", 1);
        Game.Credit(Scene.HintItem, 3);

        Scene.Start(HOGGameModeType.Classic);
        for (int i = 0; i < 3; i++)
        {
            Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint); // the hint button
        }
        Scene.Finish();

        Assert.Equal(2, Game.Value(Scene.HintItem));
    }

    [Fact]
    public void ClassicFromTheMapScoresCombosBoosterHintAndLoot()
    {
        Scene.Boot();
        Game.Credit(Scene.HintItem, 1);
        Game.Credit(Scene.BoosterItem, 1);
        IList<HiddenObject> hinted = null;
        // hinted captures the objects the hint points to, so the next tap can find them.
        Signals.Get<DisplayHintSignal>().AddListener((objects, hint) => hinted = objects);

        Scene.Start(HOGGameModeType.Classic);
        Game.Tap(Scene.Current()[0]);
        // The scene holds eight objects and the mode picks five, so at least one scene object is
        // not asked for.
        var decoy = Scene.Mode.GetComponentsInChildren<HiddenObject>().First(o => !Scene.Mode.CurrentGameModeData.HiddenObjects.Contains(o));
        Game.Tap(decoy);
        // A wrong tap leaves the decoy in the scene.
        Assert.True(decoy.gameObject.activeSelf);
        Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint); // the hint button
        Game.Tap(hinted[0]);
        var results = Scene.Finish();

        // 100; the miss drops the combo; 100, 200, then 300 doubled by the booster at the top of the combo, twice.
        Assert.Equal(1600, Game.Value(Scene.ScoreItem));
        // The location's own value gains the same 1600 as the score item.
        Assert.Equal(1600, Game.Value(Scene.Location));
        Assert.Equal(40, Game.Value(Scene.Energy));
        // The hint and the booster were each held once and spent once, and the active quest's loot
        // dropped once.
        Assert.Equal(0, Game.Value(Scene.HintItem));
        Assert.Equal(0, Game.Value(Scene.BoosterItem));
        Assert.Equal(1, Game.Value(Scene.LootItem));
        // The location has one milestone, at 1000 score, and the results show mastery level 1.
        Assert.Equal("1", results.Get<Text>("masteryLevelText").text);
        Assert.Equal(1, results.Get<RectTransform>("lootPanel").childCount);
    }

    [Fact]
    public void ReverseLettersListShowsAndReplacesReversedNames()
    {
        Scene.Boot();
        var list = ScreenKit.Screen<HiddenObjectListPanelController>("HiddenObjectListPanel");
        // Both the panel's ReverseLetters flag and a mode UI config naming this panel are set for
        // the reversed names to show.
        list.Get<HiddenObjectListPanelProperties>("properties").ReverseLetters = true;
        ConfigManager.Instance.HOGModeConfig.Set("reverseLettersUIConfig", ScriptableObject.CreateInstance<GameModeUIConfig>().Set("panelIds", new[] { "HiddenObjectListPanel" }));

        Scene.Start(HOGGameModeType.ReverseLetters);
        var entries = list.Get<List<HiddenObjectListEntry>>("objEntries");
        Assert.All(entries, e => Assert.Equal(Reversed(e.HiddenObject.LocaId), e.NameLabel.text));
        var found = entries[0].HiddenObject;
        Game.Tap(found);
        // Finding the object in the first entry puts a different object there.
        var next = entries[0].HiddenObject;
        Assert.NotSame(found, next);
        // The reversed name of the new object may appear only after an animation, so up to 300
        // frames are allowed.
        Assert.True(EngineLoop.Run(() => entries[0].NameLabel.text == Reversed(next.LocaId), maxFrames: 300));
        Scene.Finish();

        // The score is not pinned here, only that the location value matches it and is positive.
        Assert.Equal(Game.Value(Scene.ScoreItem), Game.Value(Scene.Location));
        Assert.True(Game.Value(Scene.ScoreItem) > 0);
    }

    /// <summary>
    /// This reverses the string char by char, as IEnumerable&lt;char&gt;.Reverse does.
    /// </summary>
    static string Reversed(string text) { return new string(text.Reverse().ToArray()); }

    [Fact]
    public void TimeLimitRunsOutAndStillCreditsTheFinds()
    {
        Scene.Boot();
        // succeeded starts as true, so the assertion below shows that the end signal arrived
        // carrying false.
        bool warned = false, succeeded = true;
        Signals.Get<HOGTimerModeWarning>().AddListener(() => warned = true);
        Signals.Get<GameSessionEndedSignal>().AddListener(success => succeeded = success);

        Scene.Start(HOGGameModeType.TimeLimit);
        Game.Tap(Scene.Current()[0]);
        // Steps of 0.25 s, up to 50 s in all, run until the time runs out and the mode is no
        // longer set up.
        Assert.True(EngineLoop.Run(() => !Scene.Mode.IsSetup, 0.25f, 200));
        // IsSetup is already false, so Finish taps nothing and goes straight to the results.
        Scene.Finish();

        Assert.True(warned);
        Assert.False(succeeded);
        // Only the one find scored, at the base value of 100.
        Assert.Equal(100, Game.Value(Scene.ScoreItem));
        Assert.Equal(100, Game.Value(Scene.Location));
        Assert.Equal(40, Game.Value(Scene.Energy));
    }

    [Fact]
    public void ChainGivesEachObjectItsTimeAndTakesTheMissedOnes()
    {
        Scene.Boot();
        int missed = 0;
        Signals.Get<WrongObjectTappedSignal>().AddListener(o => missed++);

        Scene.Start(HOGGameModeType.Chain);
        // Chain asks for one object at a time.
        Assert.Single(Scene.Current());
        Game.Tap(Scene.Current()[0]);
        Game.Tap(Scene.Current()[0]);
        // The wait runs in steps of 0.25 s for up to 100 s, long enough for the per-object times
        // to expire.
        Assert.True(EngineLoop.Run(() => !Scene.Mode.IsSetup, 0.25f, 400));
        // Chain's time bonus is 0: the results still count on to the total.
        HOGResultsDialog results = null;
        Assert.True(EngineLoop.Run(() => (results = Object.FindObjectOfType<HOGResultsDialog>()) != null, maxFrames: 600));
        // The results' total score is read once its counting animation reaches 300.
        Assert.True(EngineLoop.Run(() => results.Get<TextValueAnimator>("masteryTotalScore").Text.text == "300", 0.1f, 100));
        Scene.Finish();

        // Five objects are picked and two tapped, so the other three count as missed.
        Assert.Equal(3, missed);
        // 100 for the first find and 200 for the second, at the first combo step.
        Assert.Equal(300, Game.Value(Scene.ScoreItem));
    }

    [Fact]
    public void WordFamilyAsksForOneFamily()
    {
        Scene.Boot();
        ObjectFamilyType family = ObjectFamilyType.None;
        // family captures the family the mode announces.
        Signals.Get<UpdateHiddenObjectFamilySignal>().AddListener((type, count) => family = type);

        Scene.Start(HOGGameModeType.WordFamily);
        var asked = Scene.Current();
        // Objects 0 to 3 are Toys and 4 to 7 are Food; two objects of the announced family are
        // asked for at a time.
        Assert.Equal(2, asked.Length);
        Assert.All(asked, o => Assert.Equal(family, o.ObjectFamilyType));
        // A tap on an object of the other family leaves the two asked objects in place.
        Game.Tap(Scene.Mode.GetComponentsInChildren<HiddenObject>().First(o => o.ObjectFamilyType != family));
        Assert.Equal(2, Scene.Current().Length);
        Scene.Finish();

        Assert.Equal(300, Game.Value(Scene.ScoreItem));
    }

    [Fact]
    public void HangmanRevealsLettersAndPaysForTheHiddenOnes()
    {
        Scene.Boot();
        // freeLetters lists index 0 as a letter given away.
        ConfigManager.Instance.HOGModeConfig.Set("freeLetters", new[] { 0 });
        var letters = new List<char>();
        // letters collects every letter the mode reveals.
        Signals.Get<AddNewHangmanLetterSignal>().AddListener(l => letters.AddRange(l));

        Scene.Start(HOGGameModeType.Hangman);
        var found = Scene.Current()[0];
        Game.Tap(found);
        // 90 frames of 1/60 s, 1.5 s, for the reveal to play before the session ends.
        EngineLoop.Run(() => false, 1f / 60f, 90);
        Scene.Finish();

        Assert.NotEmpty(letters);
        // Every letter of "hobj.objN" was still hidden: 9 × 10.
        Assert.Equal(90, GameSessionController.Instance.GameSessionInfo.ScoreBreakdownVO.BonusScore);
        Assert.Equal(1200 + 90, Game.Value(Scene.ScoreItem));
    }

    [Fact]
    public void MemoryShowsItsFirstStepAndSendsToTheShopWithoutHints()
    {
        Scene.Boot();
        HiddenObject[] shown = null;
        Signals.Get<ShowObjectListSignal>().AddListener(objects => shown = objects);

        Scene.Start(HOGGameModeType.Memory);
        // Both lists are sorted by name, so the order in which Memory shows its objects does not
        // matter.
        Assert.Equal(Scene.Current().OrderBy(o => o.name), shown.OrderBy(o => o.name));
        // With no hints held, the hint press pauses the game for the shop, and Resume must come
        // before Finish can play on.
        Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint);
        Assert.True(TimerManager.Instance.IsGamePaused);
        TimerManager.Instance.Resume();
        Scene.Finish();

        Assert.Equal(300, Game.Value(Scene.ScoreItem));
    }

    /// <summary>The location "Location1" (item 3) and the screens its session shows.</summary>
    internal static class Scene
    {
        /// <summary>
        /// The ids run on from LootItem: the quest takes LootItem + 1 and the character LootItem +
        /// 2.
        /// </summary>
        public const int Location = 3, Energy = 6, ScoreItem = 100, HintItem = 101, BoosterItem = 102, LootItem = 103;
        /// <summary>
        /// Hint is set again on every Boot; the tests dispatch it as the hint button would.
        /// </summary>
        public static Hint Hint;
        /// <summary>
        /// results is kept from Boot so that Finish can wait for it and press it.
        /// </summary>
        static HOGResultsDialog results;

        public static HOGameMode Mode { get { return LocationScene.Mode; } }

        /// <summary>Starts the game with the location's data and screens; its scene holds the objects the test builds, or
        /// eight hidden objects in a row before the camera.</summary>
        public static void Boot(Action objects = null)
        {
            // Game.Boot comes first, then Data adds this location's items, then the screens are
            // made and the objects built.
            Game.Boot();
            Data();
            results = ScreenKit.Screen<HOGResultsDialog>("HOGResultsDialog");
            // The entry prefab gets a Button, so every game-mode entry built from it can be
            // pressed.
            ScreenKit.Screen<BoosterDialogController>("BoosterDialog").Get<GameModeComponent>("gameModeComponentPrefab").gameObject.AddComponent<Button>();
            ScreenKit.FlyingElements();
            ScreenKit.Screen<GameNotificationController>("GameNotificationPanel");
            (objects ?? Objects)();
        }

        static void Objects()
        {
            // The objects are built in the location scene under root, together with its camera and
            // a HintManager.
            LocationScene.Build<HOGameMode>(GameModeType.HiddenObject, root =>
            {
                Game.MainCamera();
                new GameObject("HintManager").AddComponent<HintManager>();
                for (int i = 0; i < 8; i++)
                {
                    // The x values run from -7 to 7 in steps of 2; the first four objects are Toys
                    // and the last four Food.
                    Game.HiddenObject("obj" + i, new Vector3(-7 + 2 * i, 0, 0), root).Set("objectFamilyType", i < 4 ? ObjectFamilyType.Toys : ObjectFamilyType.Food);
                }
            });
        }

        /// <summary>The items and balancing this location needs, as the editor would have set them.</summary>
        static void Data()
        {
            Game.Item<ScoreContainer>(ScoreItem, "score", "gameMode", GameModeType.HiddenObject);
            Hint = Game.Item<Hint>(HintItem, "hint", "hintType", HintType.Find);
            Game.Item<Booster>(BoosterItem, "booster", "boosterType", BoosterType.MaxComboBonus, "multiplier", 2f);
            // The quest loots one LootItem, the loot is found at this location, and the character
            // holds the quest.
            var quest = Game.Add(new Quest(LootItem + 1, "quest"), LootItem + 1, "quest", "lootItems", Game.Values(LootItem, 1), "unlockRequirements", Game.Values(), "rewards", Game.Values(), "outdateBeat", Game.Values());
            Game.Add(new Loot(LootItem, "loot"), LootItem, "loot", "locations", new[] { Location });
            Game.Add(new Character(LootItem + 2, "character"), LootItem + 2, "character", "quests", new[] { quest.Id });
            var db = ModelManager.Instance.ItemDatabase;
            db.TryGetItemById(Location, out Location location);
            // The single mastery milestone sits at a score of 1000.
            location.MasteryMilestones.Items.Add(new MasteryLevel().Set("score", 1000).Set("hogGameModeType", HOGGameModeType.TimeLimit));
            // ConfigManager and QuestManager are set up again over the database that now holds
            // these items, and the quest is marked active so its loot can drop.
            ConfigManager.Instance.Initialize(db);
            QuestManager.Instance.Initialize();
            Signals.Get<MarkQuestAsActiveSignal>().Dispatch(quest);

            var config = ConfigManager.Instance;
            // Each find is worth 100 at base, and the two combo steps, each of duration 5,
            // multiply it by 2 and then by 3.
            config.ScoreConfig.Set("baseScoreValue", 100L).Set("baseComboMultiplier", 1f).Set("comboSteps", new[]
            {
                new ComboStepConfiguration { Duration = 5, Multiplier = 2 }, new ComboStepConfiguration { Duration = 5, Multiplier = 3 },
            });
            // Each session picks 5 easy objects.
            config.MasteryConfig.Set("masteryConfigs", new List<ASceneMasteryConfig>
            {
                ScriptableObject.CreateInstance<MasteryHiddenObjectsNode>().Set("difficulty", HiddenObjectDifficulty.Easy).Set("pick", 5),
            });
            // The notification panel opens with the scene; Start clicks it to skip the mode's
            // banner.
            config.UIConfig.IngameScreens.Items.Add(new SceneUIConfigEntry().Set("screen", "GameNotificationPanel").Set("openOnSceneLoaded", true));
        }

        /// <summary>Starts a session on the location: the classic one from the map, through the booster dialog; another
        /// variation as a quest's loot starts it. Then plays until the game clock runs.</summary>
        public static void Start(HOGGameModeType variation, GameModeType mode = GameModeType.HiddenObject)
        {
            // Only the classic hidden-object variation counts as started from the map.
            bool fromMap = variation == HOGGameModeType.Classic && mode == GameModeType.HiddenObject;
            var session = new GameSessionVO(Location, "Location1", -1, mode, false, null, fromMap);
            session.HOGGameModeType = variation;
            // The destination follows the entry point: the locations list from the map, the quests
            // list otherwise.
            session.Destination = fromMap ? NavbarDestination.Locations : NavbarDestination.Quests;
            Signals.Get<StartGameSessionSignal>().Dispatch(session);
            if (fromMap)
            {
                // The classic entry's play button.
                Object.FindObjectsOfType<GameModeComponent>().First(c => c.GameModeType == HOGGameModeType.Classic).Play();
            }
            // Up to 600 frames are allowed for the scene to load and the mode to be set up.
            Assert.True(EngineLoop.Run(() => Mode != null && Mode.IsSetup, maxFrames: 600));
            // The loading screen's tap to start; a tap skips the mode's banner, whose end starts the game clock.
            Signals.Get<PlayerStartedGameSignal>().Dispatch();
            EventSystem.SendClick(Object.FindObjectOfType<GameNotificationController>().gameObject);
            // Once the banner has been skipped, the game clock must be running.
            Assert.False(TimerManager.Instance.IsGamePaused);
        }

        public static HiddenObject[] Current()
        {
            return Mode.CurrentGameModeData.CurrentObjects.ToArray();
        }

        /// <summary>Finds what is left, goes through the results dialog and returns to the main menu.</summary>
        public static HOGResultsDialog Finish()
        {
            // Each pass taps the first object still asked for, so modes that ask one at a time are
            // played out too.
            while (Mode.IsSetup)
            {
                Game.Tap(Current()[0]);
            }
            // Up to 600 frames are allowed for the results dialog to show.
            Assert.True(EngineLoop.Run(() => results.gameObject.activeSelf, maxFrames: 600));
            // A tap skips the score; mastery, unlocks and loot follow on their own.
            EventSystem.SendClick(results.gameObject);
            // Steps of 0.1 s, up to 10 s, run until the loot group shows, the last part of the
            // results.
            Assert.True(EngineLoop.Run(() => results.Get<CanvasGroup>("loot").gameObject.activeSelf, 0.1f, 100));
            results.ReturnToMetagame();
            // The test waits until the Metagame scene is current again.
            Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 600));
            return results;
        }
    }
}

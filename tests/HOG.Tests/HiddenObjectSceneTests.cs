// Plays a hidden-object scene from StartGameSessionSignal to the results dialog, one test per variation family: the
// game booted from the host's Init scene, the location scene and the screens an editor would make built in code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HOG.UI.HiddenObject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Metagame.Boosters;
using Object = UnityEngine.Object;

public class HiddenObjectSceneTests : IDisposable
{
    public void Dispose() { Scene.Clean(); }

    [Fact]
    public void CastPicksTheObjectUnderThePointNotTheOneBeside()
    {
        EngineLoop.Reset();
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        var near = Scene.HiddenObject("near", new Vector3(0, 0, 0));
        var beside = Scene.HiddenObject("beside", new Vector3(1.2f, 0, 0));
        var objects = new HashSet<HiddenObject> { near, beside };
        Vector3 point = camera.WorldToScreenPoint(Vector3.zero);

        Assert.Same(near, HOGInput.Cast(point, 0.1f, objects));
        Assert.Null(HOGInput.Cast(point, 0.1f, new HashSet<HiddenObject> { beside }));
        Assert.Null(HOGInput.Cast(point, 0.1f, objects, o => o != near));
    }

    [Fact]
    public void ModeWithoutScoreItemHasNone()
    {
        EngineLoop.Reset();
        Assert.Equal(-1, new GameModeScoreItemConfiguration(ScriptableObject.CreateInstance<ItemDatabase>())[GameModeType.HiddenObject]);
    }

    [Fact]
    public void ClassicFromTheMapScoresCombosBoosterHintAndLoot()
    {
        Scene.Boot();
        Scene.Credit(Scene.HintItem, 1);
        Scene.Credit(Scene.BoosterItem, 1);
        IList<HiddenObject> hinted = null;
        Signals.Get<DisplayHintSignal>().AddListener((objects, hint) => hinted = objects);

        Scene.Start(HOGGameModeType.Classic);
        Scene.Tap(Scene.Current()[0]);
        var decoy = Scene.Mode.GetComponentsInChildren<HiddenObject>().First(o => !Scene.Mode.CurrentGameModeData.HiddenObjects.Contains(o));
        Scene.Tap(decoy);
        Assert.True(decoy.gameObject.activeSelf);
        Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint); // the hint button
        Scene.Tap(hinted[0]);
        var results = Scene.Finish();

        // 100; the miss drops the combo; 100, 200, then 300 doubled by the booster at the top of the combo, twice.
        Assert.Equal(1600, Scene.Owned(Scene.ScoreItem));
        Assert.Equal(1600, Scene.Owned(Scene.Location));
        Assert.Equal(40, Scene.Owned(Scene.Energy));
        Assert.Equal(0, Scene.Owned(Scene.HintItem));
        Assert.Equal(0, Scene.Owned(Scene.BoosterItem));
        Assert.Equal(1, Scene.Owned(Scene.LootItem));
        Assert.Equal("1", results.Get<Text>("masteryLevelText").text);
        Assert.Equal(1, results.Get<RectTransform>("lootPanel").childCount);
    }

    [Fact]
    public void ReverseLettersListShowsAndReplacesReversedNames()
    {
        Scene.Boot();
        var list = Scene.Ui<HiddenObjectListPanelController>("HiddenObjectListPanel");
        list.Get<HiddenObjectListPanelProperties>("properties").ReverseLetters = true;
        ConfigManager.Instance.HOGModeConfig.Set("reverseLettersUIConfig", ScriptableObject.CreateInstance<GameModeUIConfig>().Set("panelIds", new[] { "HiddenObjectListPanel" }));

        Scene.Start(HOGGameModeType.ReverseLetters);
        var entries = list.Get<List<HiddenObjectListEntry>>("objEntries");
        Assert.All(entries, e => Assert.Equal(Reversed(e.HiddenObject.LocaId), e.NameLabel.text));
        var found = entries[0].HiddenObject;
        Scene.Tap(found);
        var next = entries[0].HiddenObject;
        Assert.NotSame(found, next);
        Assert.True(EngineLoop.Run(() => entries[0].NameLabel.text == Reversed(next.LocaId), maxFrames: 300));
        Scene.Finish();

        Assert.Equal(Scene.Owned(Scene.ScoreItem), Scene.Owned(Scene.Location));
        Assert.True(Scene.Owned(Scene.ScoreItem) > 0);
    }

    static string Reversed(string text) { return new string(text.Reverse().ToArray()); }

    [Fact]
    public void TimeLimitRunsOutAndStillCreditsTheFinds()
    {
        Scene.Boot();
        bool warned = false, succeeded = true;
        Signals.Get<HOGTimerModeWarning>().AddListener(() => warned = true);
        Signals.Get<GameSessionEndedSignal>().AddListener(success => succeeded = success);

        Scene.Start(HOGGameModeType.TimeLimit);
        Scene.Tap(Scene.Current()[0]);
        Assert.True(EngineLoop.Run(() => !Scene.Mode.IsSetup, 0.25f, 200));
        Scene.Finish();

        Assert.True(warned);
        Assert.False(succeeded);
        Assert.Equal(100, Scene.Owned(Scene.ScoreItem));
        Assert.Equal(100, Scene.Owned(Scene.Location));
        Assert.Equal(40, Scene.Owned(Scene.Energy));
    }

    [Fact]
    public void ChainGivesEachObjectItsTimeAndTakesTheMissedOnes()
    {
        Scene.Boot();
        int missed = 0;
        Signals.Get<WrongObjectTappedSignal>().AddListener(o => missed++);

        Scene.Start(HOGGameModeType.Chain);
        Assert.Single(Scene.Current());
        Scene.Tap(Scene.Current()[0]);
        Scene.Tap(Scene.Current()[0]);
        Assert.True(EngineLoop.Run(() => !Scene.Mode.IsSetup, 0.25f, 400));
        Scene.Finish();

        Assert.Equal(3, missed);
        Assert.Equal(300, Scene.Owned(Scene.ScoreItem));
    }

    [Fact]
    public void WordFamilyAsksForOneFamily()
    {
        Scene.Boot();
        ObjectFamilyType family = ObjectFamilyType.None;
        Signals.Get<UpdateHiddenObjectFamilySignal>().AddListener((type, count) => family = type);

        Scene.Start(HOGGameModeType.WordFamily);
        var asked = Scene.Current();
        Assert.Equal(2, asked.Length);
        Assert.All(asked, o => Assert.Equal(family, o.ObjectFamilyType));
        Scene.Tap(Scene.Mode.GetComponentsInChildren<HiddenObject>().First(o => o.ObjectFamilyType != family));
        Assert.Equal(2, Scene.Current().Length);
        Scene.Finish();

        Assert.Equal(300, Scene.Owned(Scene.ScoreItem));
    }

    [Fact]
    public void HangmanRevealsLettersAndPaysForTheHiddenOnes()
    {
        Scene.Boot();
        ConfigManager.Instance.HOGModeConfig.Set("freeLetters", new[] { 0 });
        var letters = new List<char>();
        Signals.Get<AddNewHangmanLetterSignal>().AddListener(l => letters.AddRange(l));

        Scene.Start(HOGGameModeType.Hangman);
        var found = Scene.Current()[0];
        Scene.Tap(found);
        EngineLoop.Run(() => false, 1f / 60f, 90);
        Scene.Finish();

        Assert.NotEmpty(letters);
        // Every letter of "hobj.objN" was still hidden: 9 × 10.
        Assert.Equal(90, GameSessionController.Instance.GameSessionInfo.ScoreBreakdownVO.BonusScore);
        Assert.Equal(1200 + 90, Scene.Owned(Scene.ScoreItem));
    }

    [Fact]
    public void MemoryShowsItsFirstStepAndSendsToTheShopWithoutHints()
    {
        Scene.Boot();
        HiddenObject[] shown = null;
        Signals.Get<ShowObjectListSignal>().AddListener(objects => shown = objects);

        Scene.Start(HOGGameModeType.Memory);
        Assert.Equal(Scene.Current().OrderBy(o => o.name), shown.OrderBy(o => o.name));
        Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint);
        Assert.True(TimerManager.Instance.IsGamePaused);
        TimerManager.Instance.Resume();
        Scene.Finish();

        Assert.Equal(300, Scene.Owned(Scene.ScoreItem));
    }

    /// <summary>The location "Location1" (item 3) as its scene holds it: eight hidden objects in a row before the camera.</summary>
    internal static class Scene
    {
        public const int Location = 3, Energy = 6, ScoreItem = 100, HintItem = 101, BoosterItem = 102, LootItem = 103;
        public static HOGameMode Mode;
        public static Hint Hint;
        static HOGResultsDialog results;

        /// <summary>Drops what a started game leaves in the statics: the bundle system, and the listeners of the objects
        /// that EngineLoop.Reset drops without their OnDestroy.</summary>
        public static void Clean()
        {
            AssetBundleManager.Dispose();
            ((System.Collections.IDictionary)typeof(Signals).GetField("signals", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>Starts the game from the host's Init scene and waits for the Metagame scene.</summary>
        public static void Boot()
        {
            Clean();
            EngineLoop.Reset();
            Mode = null;
            InitScene.Build(Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N")));
            Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000));
            Data();
            results = Ui<HOGResultsDialog>("HOGResultsDialog");
            Ui<BoosterDialogController>("BoosterDialog").Get<GameModeComponent>("gameModeComponentPrefab").gameObject.AddComponent<Button>();
            Ui<FlyingElementsPanelController>("FlyingElementsPanel");
            UIManager.Instance.ShowPanel("FlyingElementsPanel");
            Ui<GameNotificationController>("GameNotificationPanel");
            new GameObject("LocationScene").AddComponent<LocationScene>();
        }

        /// <summary>The items and balancing this location needs, as the editor would have set them.</summary>
        static void Data()
        {
            var db = ModelManager.Instance.ItemDatabase;
            db.AddItem(Item<ScoreContainer>(ScoreItem, ItemType.ScoreContainer).Set("gameMode", GameModeType.HiddenObject));
            db.AddItem(Hint = Item<Hint>(HintItem, ItemType.Hint).Set("hintType", HintType.Find));
            db.AddItem(Item<Booster>(BoosterItem, ItemType.Booster).Set("boosterType", BoosterType.MaxComboBonus).Set("multiplier", 2f));
            var quest = new Quest(LootItem + 1, "quest").Set("lootItems", Values((LootItem, 1))).Set("unlockRequirements", Values()).Set("rewards", Values()).Set("outdateBeat", Values());
            db.AddItem(new Loot(LootItem, "loot").Set("type", ItemType.Loot).Set("locations", new[] { Location }));
            db.AddItem(quest);
            db.AddItem(new Character(LootItem + 2, "character").Set("quests", new[] { quest.Id }));
            db.TryGetItemById(Location, out Location location);
            location.MasteryMilestones.Items.Add(new MasteryLevel().Set("score", 1000).Set("hogGameModeType", HOGGameModeType.TimeLimit));
            ConfigManager.Instance.Initialize(db);
            QuestManager.Instance.Initialize();
            Signals.Get<MarkQuestAsActiveSignal>().Dispatch(quest);

            var config = ConfigManager.Instance;
            config.ScoreConfig.Set("baseScoreValue", 100L).Set("baseComboMultiplier", 1f).Set("comboSteps", new[]
            {
                new ComboStepConfiguration { Duration = 5, Multiplier = 2 }, new ComboStepConfiguration { Duration = 5, Multiplier = 3 },
            });
            config.MasteryConfig.Set("masteryConfigs", new List<ASceneMasteryConfig>
            {
                ScriptableObject.CreateInstance<MasteryHiddenObjectsNode>().Set("difficulty", HiddenObjectDifficulty.Easy).Set("pick", 5),
            });
            config.QuestsConfig.Set("defaultLootProbabilities", new[] { 1f, 1f, 1f });
            config.UIConfig.Set("flyingElementConfig", ScriptableObject.CreateInstance<FlyingElementUIConfig>());
            config.UIConfig.IngameScreens.Items.Add(new SceneUIConfigEntry().Set("screen", "GameNotificationPanel").Set("openOnSceneLoaded", true));
        }

        static T Item<T>(int id, ItemType type) where T : Item
        {
            var item = ScriptableObject.CreateInstance<T>();
            item.Id = id;
            return item.Set("itemName", typeof(T).Name.ToLower() + id).Set("type", type);
        }

        static ReorderableListValue Values(params (int item, int value)[] values)
        {
            var list = new ReorderableListValue();
            list.Items.AddRange(values.Select(v => new ItemValue(v.item, v.value)));
            return list;
        }

        public static void Credit(int itemId, int amount)
        {
            var credit = new Transaction();
            credit.Credits.Add(new TransactionElement(itemId, amount));
            Assert.True(TransactionManager.Instance.AttemptTransaction(credit));
        }

        public static long Owned(int itemId)
        {
            return ModelManager.Instance.Player.GetItemValue(itemId, PlayerInventoryType.Inventory);
        }

        /// <summary>Starts a session on the location: the classic one from the map, through the booster dialog; another
        /// variation as a quest's loot starts it. Then plays until the game clock runs.</summary>
        public static void Start(HOGGameModeType variation)
        {
            bool fromMap = variation == HOGGameModeType.Classic;
            var session = new GameSessionVO(Location, "Location1", -1, GameModeType.HiddenObject, false, null, fromMap);
            session.HOGGameModeType = variation;
            session.Destination = fromMap ? NavbarDestination.Locations : NavbarDestination.Quests;
            Signals.Get<StartGameSessionSignal>().Dispatch(session);
            if (fromMap)
            {
                // The classic entry's play button.
                Object.FindObjectsOfType<GameModeComponent>().First(c => c.GameModeType == HOGGameModeType.Classic).Play();
            }
            Assert.True(EngineLoop.Run(() => Mode != null && Mode.IsSetup, maxFrames: 600));
            // The loading screen's tap to start; a tap skips the mode's banner, whose end starts the game clock.
            Signals.Get<PlayerStartedGameSignal>().Dispatch();
            EventSystem.SendClick(Object.FindObjectOfType<GameNotificationController>().gameObject);
            Assert.False(TimerManager.Instance.IsGamePaused);
        }

        public static HiddenObject[] Current()
        {
            return Mode.CurrentGameModeData.CurrentObjects.ToArray();
        }

        public static void Tap(HiddenObject o)
        {
            Vector2 screen = Camera.main.WorldToScreenPoint(o.transform.position);
            InputSimulation.PointerDown(screen);
            EngineLoop.Frame(1f / 60f);
            InputSimulation.PointerUp(screen);
            EngineLoop.Frame(1f / 60f);
        }

        /// <summary>Finds what is left, goes through the results dialog and returns to the main menu.</summary>
        public static HOGResultsDialog Finish()
        {
            while (Mode.IsSetup)
            {
                Tap(Current()[0]);
            }
            Assert.True(EngineLoop.Run(() => results.gameObject.activeSelf, maxFrames: 600));
            // A tap skips the score; mastery, unlocks and loot follow on their own.
            EventSystem.SendClick(results.gameObject);
            Assert.True(EngineLoop.Run(() => results.Get<CanvasGroup>("loot").gameObject.activeSelf, 0.1f, 100));
            results.ReturnToMetagame();
            Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 600));
            return results;
        }

        public static HiddenObject HiddenObject(string name, Vector3 position, Transform parent = null)
        {
            var o = new GameObject(name);
            o.transform.SetParent(parent);
            o.transform.position = position;
            o.AddComponent<BoxCollider>();
            return o.AddComponent<HiddenObject>();
        }

        /// <summary>A screen as its prefab holds it: each serialized reference to one of the game's components or to a
        /// UI element filled with a child of its own, registered with the UI as the UI loader does.</summary>
        public static T Ui<T>(string name) where T : Component
        {
            var screen = (T)Build(typeof(T), name, null);
            UIManager.Instance.RegisterScreen(name, (IUIScreenController)screen, screen.transform);
            return screen;
        }

        static Component Build(Type type, string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform)) { layer = 5 };
            go.SetActive(false);
            if (name.Contains("emplate") || name.EndsWith("Prefab"))
            {
                // A template, or a prefab asset, is copied by the screen and never runs itself.
                var prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                prefabs.transform.SetParent(parent, false);
                parent = prefabs.transform;
            }
            go.transform.SetParent(parent, false);
            var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            if (component is Selectable selectable) selectable.targetGraphic = go.AddComponent<Image>();
            for (var t = type; type.Assembly == typeof(HOGameMode).Assembly && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) != null) continue;
                    // An engine base class (a layout group) as the editor's concrete one; the game's own abstract parts (transitions) stay out.
                    var fieldType = f.FieldType.IsAbstract ? f.FieldType.Assembly.GetTypes().FirstOrDefault(c => !c.IsAbstract && f.FieldType.IsAssignableFrom(c) && c.Assembly != typeof(HOGameMode).Assembly) : f.FieldType;
                    if (fieldType == null) continue;
                    if (typeof(Component).IsAssignableFrom(fieldType)) f.SetValue(component, Build(fieldType, f.Name, go.transform));
                    else if (fieldType == typeof(GameObject)) f.SetValue(component, Build(typeof(Transform), f.Name, go.transform).gameObject);
                    else if (fieldType.IsClass && fieldType.IsDefined(typeof(SerializableAttribute)) && fieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(fieldType));
                }
            }
            go.SetActive(parent != null);
            return component;
        }

        /// <summary>Builds the location's objects when the game loads its scene.</summary>
        class LocationScene : MonoBehaviour
        {
            void Awake() { DontDestroyOnLoad(gameObject); }

            void Update()
            {
                if (SceneManager.GetActiveScene().name != "Location1" || Mode != null) return;
                var camera = new GameObject("Camera").AddComponent<Camera>();
                camera.tag = "MainCamera";
                camera.transform.position = new Vector3(0, 0, -10);
                new GameObject("ScoreManager").AddComponent<ScoreManager>();
                new GameObject("HintManager").AddComponent<HintManager>();
                var root = new GameObject("Location");
                for (int i = 0; i < 8; i++)
                {
                    HiddenObject("obj" + i, new Vector3(-7 + 2 * i, 0, 0), root.transform).Set("objectFamilyType", i < 4 ? ObjectFamilyType.Toys : ObjectFamilyType.Food);
                }
                root.AddComponent<HiddenObjectPoolConfig>().AutoFill();
                Mode = root.AddComponent<HOGameMode>();
                Mode.Type = GameModeType.HiddenObject;
            }
        }
    }
}

// Plays a hidden-object scene from StartGameSessionSignal to the results dialog: the game booted from the host's
// Init scene, the location scene and the screens an editor would make built in code.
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
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Metagame.Boosters;
using Object = UnityEngine.Object;

public class HiddenObjectSceneTests
{
    [Fact]
    public void ClassicSceneScoresCombosWithBoosterAndHint()
    {
        Scene.Boot();
        Scene.Credit(Scene.HintItem, 1);
        Scene.Credit(Scene.BoosterItem, 1);
        IList<HiddenObject> hinted = null;
        Signals.Get<DisplayHintSignal>().AddListener((objects, hint) => hinted = objects);

        Scene.Start(HOGGameModeType.Classic);
        Scene.TapNothing();
        var first = Scene.Current()[0];
        Scene.Tap(first);
        Assert.DoesNotContain(first, Scene.Current());
        Signals.Get<HintConsumedSignal>().Dispatch(Scene.Hint);
        Scene.Tap(hinted[0]);
        Scene.Finish();

        // 100, then 200 at combo 2, then 300 doubled by the booster at the top of the combo, twice.
        Assert.Equal(1500, Scene.Owned(Scene.ScoreItem));
        Assert.Equal(1500, Scene.Owned(Scene.Location));
        Assert.Equal(40, Scene.Owned(Scene.Energy));
        Assert.Equal(0, Scene.Owned(Scene.HintItem));
        Assert.Equal(0, Scene.Owned(Scene.BoosterItem));
    }

    /// <summary>The location "Location1" (item 3) as a scene: hidden objects in a row before the camera.</summary>
    static class Scene
    {
        public const int Location = 3, Energy = 6, ScoreItem = 100, HintItem = 101, BoosterItem = 102;
        public static Hint Hint;
        static readonly string Root = FindRoot(AppContext.BaseDirectory);
        public static HOGameMode Mode;
        static HOGResultsDialog Results;

        static string FindRoot(string dir)
        {
            return File.Exists(Path.Combine(dir, "HOG.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        /// <summary>Starts the game from the host's Init scene, with no game server, and waits for the Metagame scene.</summary>
        public static void Boot()
        {
            EngineLoop.Reset();
            AssetBundleManager.Dispose();
            Mode = null;
            Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N"))).FullName;
            Application.streamingAssetsPath = Path.Combine(Root, "host", "StreamingAssets");
            Screen.SetResolution(1280, 720, true);
            SceneManager.LoadScene("Init");
            string bundle = Path.Combine(Application.persistentDataPath, "Init");
            File.WriteAllText(bundle, File.ReadAllText(Path.Combine(Root, "host", "Init.json"))
                .Replace("$CDN", Path.Combine(Root, "stubs", "cdn").TrimStart('/')).Replace("1808", "909"));
            var load = AssetBundle.LoadFromFileAsync(bundle);
            EngineLoop.Run(() => load.isDone);
            var init = load.assetBundle.LoadAssetAsync<GameObject>("Init");
            EngineLoop.Run(() => init.isDone);
            Object.Instantiate((GameObject)init.asset);
            Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 3000));
            Data();
            Results = Ui<HOGResultsDialog>("HOGResultsDialog");
            var boosters = Ui<BoosterDialogController>("BoosterDialog");
            boosters.Get<GameModeComponent>("gameModeComponentPrefab").gameObject.AddComponent<Button>();
            Ui<FlyingElementsPanelController>("FlyingElementsPanel");
            UIManager.Instance.ShowPanel("FlyingElementsPanel");
            new GameObject("LocationScene").AddComponent<LocationScene>();
        }

        /// <summary>The items and balancing this location needs, as the editor would have set them.</summary>
        static void Data()
        {
            var db = ModelManager.Instance.ItemDatabase;
            db.AddItem(Item<ScoreContainer>(ScoreItem, ItemType.ScoreContainer).Set("gameMode", GameModeType.HiddenObject));
            db.AddItem(Hint = Item<Hint>(HintItem, ItemType.Hint).Set("hintType", HintType.Find));
            db.AddItem(Item<Booster>(BoosterItem, ItemType.Booster).Set("boosterType", BoosterType.MaxComboBonus).Set("multiplier", 2f));
            ConfigManager.Instance.Initialize(db);
            var config = ConfigManager.Instance;
            config.ScoreConfig.Set("baseScoreValue", 100L).Set("baseComboMultiplier", 1f).Set("comboSteps", new[]
            {
                new ComboStepConfiguration { Duration = 5, Multiplier = 2 }, new ComboStepConfiguration { Duration = 5, Multiplier = 3 },
            });
            config.UIConfig.Set("flyingElementConfig", ScriptableObject.CreateInstance<FlyingElementUIConfig>());
            config.MasteryConfig.Set("masteryConfigs", new List<ASceneMasteryConfig>
            {
                ScriptableObject.CreateInstance<MasteryHiddenObjectsNode>().Set("difficulty", HiddenObjectDifficulty.Easy).Set("pick", 4),
            });
        }

        static T Item<T>(int id, ItemType type) where T : Item
        {
            var item = ScriptableObject.CreateInstance<T>();
            item.Id = id;
            return item.Set("itemName", typeof(T).Name.ToLower()).Set("type", type);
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
                EngineLoop.Frame(1f / 60f);
                Object.FindObjectsOfType<GameModeComponent>().First(c => c.GameModeType == HOGGameModeType.Classic).Play();
            }
            Assert.True(EngineLoop.Run(() => Mode != null && Mode.IsSetup, maxFrames: 600));
            // The loading screen's tap to start.
            Signals.Get<PlayerStartedGameSignal>().Dispatch();
            Zenlevel.HOG.Timer.TimerManager.Instance.Resume();
        }

        public static HiddenObject[] Current()
        {
            return Mode.CurrentGameModeData.CurrentObjects.ToArray();
        }

        public static void TapAt(Vector3 world)
        {
            Vector2 screen = Camera.main.WorldToScreenPoint(world);
            InputSimulation.PointerDown(screen);
            EngineLoop.Frame(1f / 60f);
            InputSimulation.PointerUp(screen);
            EngineLoop.Frame(1f / 60f);
        }

        public static void Tap(HiddenObject o) { TapAt(o.transform.position); }

        public static void TapNothing() { TapAt(new Vector3(0, 3, 0)); }

        /// <summary>Finds what is left, then waits for the results dialog, steps through it and returns to the main menu.</summary>
        public static void Finish()
        {
            while (Mode.IsSetup)
            {
                Tap(Current()[0]);
            }
            Assert.True(EngineLoop.Run(() => Results.gameObject.activeSelf, maxFrames: 600));
            EventSystem.SendClick(Results.gameObject);
            EventSystem.SendClick(Results.gameObject);
            Results.ReturnToMetagame();
            Assert.True(EngineLoop.Run(() => HOGSceneManager.Instance.CurrentScene == "Metagame", maxFrames: 600));
        }

        /// <summary>A screen as its prefab holds it: each serialized reference to one of the game's components or to a
        /// UI element filled with a child of its own, registered with the UI as the UI loader does.</summary>
        static T Ui<T>(string name) where T : Component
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
                    else if (f.FieldType == typeof(GameObject)) f.SetValue(component, Build(typeof(Transform), f.Name, go.transform).gameObject);
                    else if (f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute)) && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(f.FieldType));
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
                    var o = new GameObject("obj" + i);
                    o.transform.SetParent(root.transform);
                    o.transform.position = new Vector3(-7 + 2 * i, 0, 0);
                    o.AddComponent<BoxCollider>();
                    o.AddComponent<HiddenObject>().Set("objectFamilyType", i < 4 ? ObjectFamilyType.Toys : ObjectFamilyType.Food);
                }
                root.AddComponent<HiddenObjectPoolConfig>().AutoFill();
                Mode = root.AddComponent<HOGameMode>();
                Mode.Type = GameModeType.HiddenObject;
            }
        }
    }
}

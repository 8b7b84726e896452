/*
 * Turns game, narrative, economy and UI signals into analytics events and passes them to
 * EventStream. Initialize configures the stream (logger, project pid, tracking URL), tracks
 * hardware and login events, subscribes every handler, and then starts tracking. The handlers
 * share timers read from Time.unscaledTime and a set of counters: starting a game mode, a session,
 * a dialogue or a phone chat resets its own fields, and the matching end or found handler turns
 * them into durations and totals. Login and logout events alternate through the isLoggedIn flag
 * and follow application pause and resume. The stream is only started with Run once platform login
 * supplies the user id.
 */
using System.Collections.Generic;
using Zenlevel.HOG;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Zenlevel.HOG.Messaging;
using UnityEngine.Analytics;
using Zenlevel.HOG.Network;
using Zenlevel.HOG.Ads;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.Timer;
using Source.Zenlevel.HOG.Tracking;


namespace Net.Zenlevel
{
    /// <summary>
    /// Singleton component that holds all tracking state. Initialize must run first: it sets
    /// initialized, and TrackLogin, TrackLogout and OnApplicationPause return early while that flag
    /// is false.
    /// </summary>
    public class GameEventTracker : ASingleton<GameEventTracker>, IHOGInitializable
    {
        #region Funnel

        /// <summary>
        /// Step no: 0/ 10000
        /// This event is recorded on awake method that is executed in the niitial scene is the first method that are executed.
        /// </summary>
        public const string TECH_FUNNEL_HB_AWAKE = "hb_awake";

        /// <summary>
        /// Step no: 1/ 10001
        /// This event is recorded after starting the game when the first UAssetBundle requested that stating the program, where the developemnt environement is set up correctly
        /// </summary>
        public const string TECH_FUNNEL_HB_START = "hb_start";

        /// <summary>
        /// Step no: 2/ 10002
        /// This event is recorded after starting the game when the asset bundle system is started which has the starting point for loading the game start assetbundle library.
        /// </summary>
        public const string TECH_FUNNEL_HB_INIT_AB_SYSTEM = "hb_init_ab_system";

        /// <summary>
        /// Step no: 3-1/ 20001
        /// This event is recorded if the initialization of the asset bundle system was finished successfully. This means the init is done in memory and it affects only following states
        /// </summary>
        public const string TECH_FUNNEL_HB_AB_INIT_FINISHED = "hb_ab_init_finished";

        /// <summary>
        /// Step no: 3-2/ 20002
        /// This event is recorded if there was a result that the webplayer was not ready.
        /// </summary>
        public const string TECH_FUNNEL_HB_AB_NOT_ISREADY = "hb_ab_not_isready";

        /// <summary>
        /// Step no: 3-3/ 20003
        /// This event is recorded if there was a result that the webplayer had 3G connection on start up
        /// </summary>
        public const string TECH_FUNNEL_HB_AB_3G_ON_STARTUP = "hb_ab_3g_on_startup";

        /// <summary>
        /// Step no: 3-4/ 20004
        /// This event is recorded if the initialization of the asset bundle system was finished, but the patch request was not cached
        /// </summary>
        public const string TECH_FUNNEL_HB_AB_PATCH_NOTCACHED = "hb_ab_patch_notcached";

        /// <summary>
        /// Step no: 4/ 30001
        /// This event is recorded after the item database is loaded for one project. The loading is done from the gamestart library asset bundle which contains libraries for all projects and has no version in the file name.
        /// </summary>
        public const string TECH_FUNNEL_HB_ITEMDB_LOADED = "hb_itemdb_loaded";

        /// <summary>
        /// Step no: 5/ 40001
        /// This event is recorded after the project has loaded the assetbundle that contains the modules for the current context.
        /// </summary>
        public const string TECH_FUNNEL_HB_MODULES_INITIALIZED = "hb_modules_initialized";

        /// <summary>
        /// Step no: 20286
        /// This event is recorded on the point on the game load the player does not have a map in the inventory that represents the new user
        /// </summary>
        public const string TECH_FUNNEL_MM_NEW_PLAYER = "mm_player_has_no_bootstrap_item";

        /// <summary>
        /// Step no: 6/ 40002
        /// This event is recorded when the hb logs in and successfully loads the game/world/chapter of the player.
        /// </summary>
        public const string TECH_FUNNEL_HB_START_GAME = "hb_start_game";

        /// <summary>
        /// Step no: 7/ 40003
        /// This event is recorded after the FirstAssetDownloadScreen finished the first download of the assets that are specified inside the project configuration.
        /// This means that these assets were available in the caching directory, or were sucessfully downloaded.
        /// </summary>
        public const string TECH_FUNNEL_HB_INITIAL_DOWNLOAD_COMPLETED = "hb_initial_download_completed";

        /// <summary>
        /// Step no: 7-1/ 40004
        /// This event is recorded after the FirstAssetDownloadScreen finished the first download of the assets that are specified inside the project configuration.
        /// This means that these assets are not available in the caching directory, or were downloaded with errors.
        /// </summary>
        public const string TECH_FUNNEL_HB_INITIAL_DOWNLOAD_FAILED = "hb_initial_download_failed";


        #endregion Funnel

        /// <summary>
        /// Item whose player inventory value serves as the login counter. TrackLogin credits one
        /// unit of it per login and reads it back, and TrackStock copies the same count into every
        /// stock event.
        /// </summary>
        [ForeignKey(typeof(Item))]
        [SerializeField]
        private int loginCountItemId;

        /// <summary>
        /// Unscaled time at which each hidden object currently on the find list was requested.
        /// OnObjectSetUpdated fills and trims it, OnGameModeStart clears it, and OnObjectFound
        /// reads it to get duration_since_item_was_asked.
        /// </summary>
        private Dictionary<HiddenObject, float> requestedHOGTimes = new Dictionary<HiddenObject, float>();

        // statistics

        private int beatsFinished = 0;
        /// <summary>
        /// Together with beatsFinished, counts scenes finished in the current play session.
        /// OnGameSessionEnded increments both, TrackLogout reports them, and resuming the
        /// application sets them back to zero.
        /// </summary>
        private int scenesFinished = 0;
        /// <summary>
        /// Start of the current play session, set in Initialize and on resume. TrackLogout reports
        /// play_time from it.
        /// </summary>
        private float sessionStartTime = 0;
        /// <summary>
        /// Set when a game session starts and used for the duration of the scene finished event.
        /// </summary>
        private float sceneStartTime = 0;
        /// <summary>
        /// Set when a dialogue or phone chat starts and used for the narrative end duration.
        /// </summary>
        private float narrativeStartTime = 0;
        /// <summary>
        /// Becomes true near the end of Initialize, after every listener is added.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Keeps login and logout events alternating: TrackLogin runs only while this is false and
        /// TrackLogout only while it is true.
        /// </summary>
        private bool isLoggedIn = false;
        private int narrativeLineCount = 0;
        private int narrativeLineSkipCount = 0;
        /// <summary>
        /// Cached value for CurrentLevel, where -1 means it must be recomputed. Chapter unlocks and
        /// game session ends reset it to -1.
        /// </summary>
        private int lastCurrentLevel = -1;
        /// <summary>
        /// Time of the last found object, or the match start if nothing has been found yet. Found
        /// and hint events measure from it.
        /// </summary>
        private float objectFoundTimer = 0;
        /// <summary>
        /// Start of the current game mode. It is the base for match duration and the fallback
        /// request time.
        /// </summary>
        private float matchStartTimer = 0;
        private int objectsFound = 0;
        /// <summary>
        /// Tracks the camera zoom state so found events can report has_zoom.
        /// </summary>
        private bool zommedIn = false;
        /// <summary>
        /// Counts taps in the current game session, hits and misses alike. Session start resets it
        /// and the scene finished event reports it as no_clicks.
        /// </summary>
        private int sessionClicks = 0;
        /// <summary>
        /// Time at which the pending screen opened. OnDialogOpen reports it as a duration when the
        /// next dialog opens.
        /// </summary>
        private float screenOpenTime = 0;
        /// <summary>
        /// Screen that is waiting to be reported. It stays null until the first dialog opens, so
        /// the first open reports nothing.
        /// </summary>
        private string screenId;
        /// <summary>
        /// Name of the UI object that was selected when the pending screen opened.
        /// </summary>
        private string buttonId;
        /// <summary>
        /// Name from the last StartNarrativeFSMSignal, sent as dialogue_id in narrative end events.
        /// </summary>
        private string activeNarrativeFSM;

        /// <summary>
        /// Encoded progress level: 10000 times the index of the latest unlocked chapter, plus the
        /// player's inventory value for that chapter. The result is cached in lastCurrentLevel
        /// until a chapter unlock or a session end clears it.
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                // Computes the level lazily on the first read after a reset, so each event that
                // reads it in between gets the cached value.
                if (lastCurrentLevel < 0)
                {
                    int index;
                    Chapter chapter = ChaptersConfig.GetLatestUnlockedChapterWithIndex(out index);
                    // Example: if the latest unlocked chapter has index 2 and the player holds 7
                    // of that chapter item, the level is 10000 * 2 + 7 = 20007.
                    lastCurrentLevel = 10000 * index + (int)ModelManager.Instance.Player.GetItemValue(
                        chapter.Id, 
                        PlayerInventoryType.Inventory
                    );
                    Debug.Log("current level: " + lastCurrentLevel);
                }
                return lastCurrentLevel;
            }
        }

        /// <summary>
        /// Configures the stream, sends the opening events, subscribes the handlers, marks the
        /// component initialized and then starts tracking. The order matters, because BeginTracking
        /// calls TrackLogin, which does nothing until initialized is true.
        /// </summary>
        public void Initialize()
        {
            EventStream.Instance.Logger = new HogLogger(LogChannel.EventStream);
            EventStream.Instance.ContextPid = HOGBootstrap.Instance.GameConfig.Project.pid;
            EventStream.Instance.Url = string.Format("{0}://{1}:{2}/track", HOGBootstrap.Instance.GameConfig.Server.auth.protocol, HOGBootstrap.Instance.GameConfig.Server.auth.ip, HOGBootstrap.Instance.GameConfig.Server.auth.port);
            EventStream.Instance.Initialize(true, NetworkLayerManager.Instance);
            // The hardware statistics event and a login event built with 0 are tracked right after
            // the stream is initialized, before any handler is subscribed.
            EventStream.Instance.Track(new EventStreamHardwareStatiticsEvt());
            EventStream.Instance.Track(new EventStreamLoginEvt(0));

            // Schedules an FPS event with the argument 600 instead of tracking it once.
            EventStream.Instance.Schedule(new EventStreamFPSEvt(600));

            // This handler removes itself on its first call, so only the first platform login sets
            // the stream's user id and calls Run.
            Signals.Get<PlatformLoginSuccessfulSignal>().AddListener(OnPlatformLoginHanlder);
            Signals.Get<GameSessionEndedSignal>().AddListener(OnGameSessionEnded);
            Signals.Get<StartGameSessionSignal>().AddListener(OnGameSessionStart);
            Signals.Get<StartDialogueSignal>().AddListener(OnStartDialogue);
            Signals.Get<EndDialogueSignal>().AddListener(OnEndDialogue);
            Signals.Get<StartPhoneChatSignal>().AddListener(OnStartPhoneChat);
            Signals.Get<EndPhoneChatSignal>().AddListener(OnEndPhoneChat);
            // Phone chat lines and dialogue lines feed the same line and skip counters, so both
            // narrative kinds report them the same way.
            Signals.Get<PhoneChatLineFinishedSignal>().AddListener(OnNarrativeLineFinished);
            Signals.Get<DialogueLineFinishedSignal>().AddListener(OnNarrativeLineFinished);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStart);
            // The single-argument OnObjectFound overload handles ObjectFoundSignal and produces
            // the timed found event. ObjectTappedSignal on a later line binds to the two-argument
            // overload, which only counts the click.
            Signals.Get<ObjectFoundSignal>().AddListener(OnObjectFound);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
            Signals.Get<HintTriggeredSignal>().AddListener(OnHintTriggered);
            Signals.Get<CameraZoomedIn>().AddListener(OnCameraZoomedIn);
            Signals.Get<CameraZoomedOut>().AddListener(OnCameraZoomedOut);
            Signals.Get<QuestStateSetSignal>().AddListener(OnQuestStateSet);
            Signals.Get<FunnelEventSignal>().AddListener(OnFunnelEvent);
            Signals.Get<OpenShopEventSignal>().AddListener(OnOpenShopEvent);
            Signals.Get<DialogOpenedSignal>().AddListener(OnDialogOpen);
            Signals.Get<CameraUVHintSignal>().AddListener(OnCameraUVHint);
            Signals.Get<InspectableHintSignal>().AddListener(OnInspectableHint);
            Signals.Get<StartNarrativeFSMSignal>().AddListener(OnStartNarrativeFSM);
            Signals.Get<TransactionSuccesfulSignal>().AddListener(OnTransactionSuccessful);
            Signals.Get<AdWatchedSignal>().AddListener(OnAdWatched);
            // Binds to OnObjectFound(HiddenObject, bool) because the argument types match, so taps
            // on objects count toward sessionClicks only.
            Signals.Get<ObjectTappedSignal>().AddListener(OnObjectFound);
            Signals.Get<NothingTappedSignal>().AddListener(OnObjectMissed);
            Signals.Get<ObjectSetUpdatedSignal>().AddListener(OnObjectSetUpdated);
            Signals.Get<ChapterUnlockedSignal>().AddListener(OnChapterUnlocked);

            // Must be set before BeginTracking, or TrackLogin would return without logging in.
            initialized = true;
            // The first play session is measured from the end of initialization.
            sessionStartTime = Time.unscaledTime;
            BeginTracking();
            // TrackingRelay is initialized only after the login, funnel and stock events have been
            // issued.
            TrackingRelay.Initialize();
        }

        /// <summary>
        /// Removes the listeners added in Initialize, so the shared Signals no longer call into a
        /// destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            Signals.Get<GameSessionEndedSignal>().RemoveListener(OnGameSessionEnded);
            Signals.Get<StartGameSessionSignal>().RemoveListener(OnGameSessionStart);
            Signals.Get<StartDialogueSignal>().RemoveListener(OnStartDialogue);
            Signals.Get<EndDialogueSignal>().RemoveListener(OnEndDialogue);
            Signals.Get<StartPhoneChatSignal>().RemoveListener(OnStartPhoneChat);
            Signals.Get<EndPhoneChatSignal>().RemoveListener(OnEndPhoneChat);
            Signals.Get<PhoneChatLineFinishedSignal>().RemoveListener(OnNarrativeLineFinished);
            Signals.Get<DialogueLineFinishedSignal>().RemoveListener(OnNarrativeLineFinished);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStart);
            Signals.Get<ObjectFoundSignal>().RemoveListener(OnObjectFound);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
            Signals.Get<HintTriggeredSignal>().RemoveListener(OnHintTriggered);
            Signals.Get<CameraZoomedIn>().RemoveListener(OnCameraZoomedIn);
            Signals.Get<CameraZoomedOut>().RemoveListener(OnCameraZoomedOut);
            Signals.Get<QuestStateSetSignal>().RemoveListener(OnQuestStateSet);
            Signals.Get<FunnelEventSignal>().RemoveListener(OnFunnelEvent);
            Signals.Get<OpenShopEventSignal>().RemoveListener(OnOpenShopEvent);
            Signals.Get<DialogOpenedSignal>().RemoveListener(OnDialogOpen);
            Signals.Get<CameraUVHintSignal>().RemoveListener(OnCameraUVHint);
            Signals.Get<InspectableHintSignal>().RemoveListener(OnInspectableHint);
            Signals.Get<StartNarrativeFSMSignal>().RemoveListener(OnStartNarrativeFSM);
            Signals.Get<TransactionSuccesfulSignal>().RemoveListener(OnTransactionSuccessful);
            Signals.Get<AdWatchedSignal>().RemoveListener(OnAdWatched);
            Signals.Get<ObjectTappedSignal>().RemoveListener(OnObjectFound);
            Signals.Get<NothingTappedSignal>().RemoveListener(OnObjectMissed);
            Signals.Get<ObjectSetUpdatedSignal>().RemoveListener(OnObjectSetUpdated);
            Signals.Get<ChapterUnlockedSignal>().RemoveListener(OnChapterUnlocked);
        }

        /// <summary>
        /// Clears the cached level so the next CurrentLevel read uses the newly unlocked chapter.
        /// </summary>
        private void OnChapterUnlocked()
        {
            lastCurrentLevel = -1;
        }

        /// <summary>
        /// A tap that hits nothing still counts as a click for the current session.
        /// </summary>
        private void OnObjectMissed(Vector3 screenPosition)
        {
            sessionClicks++;
        }

        /// <summary>
        /// Counts a tap on an object as a click. The timed found event comes from the
        /// single-argument overload.
        /// </summary>
        private void OnObjectFound(HiddenObject objFound, bool found)
        {
            sessionClicks++;
        }

        /// <summary>
        /// Reports a watched ad with its display status and current network reachability. The ad
        /// type and source are fixed strings, so every ad reported here is labeled as a timer-lock
        /// video.
        /// </summary>
        private void OnAdWatched(AdDisplayStatus arg1)
        {
            HOGEventAdWatched evt = new HOGEventAdWatched();
            evt.ad_status = arg1.ToString();
            evt.ad_type = "Video";
            evt.ad_source = "TimerLock";
            evt.network_reach = NetworkAvailabilityWatcher.Instance.GetNetworkReachability(false).ToString();
            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Reports a successful transaction on the player's main inventory as one outgoing event
        /// per debit and one incoming event per credit. Transactions on any other inventory are
        /// ignored. Every event gets the same transaction_id and the same is_rc_transaction flag.
        /// Example: a purchase debiting 50 hard currency and crediting 1 item yields one outgoing
        /// event with amount 50 and one incoming event with amount 1, both flagged 1.
        /// </summary>
        private void OnTransactionSuccessful(Transaction transaction)
        {
            if (transaction.Inventory != PlayerInventoryType.Inventory)
            {
                return;
            }

            // The current time in milliseconds, as a string, serves as the transaction id that
            // groups this transaction's events.
            var currentEpoch = TimerManager.Instance.CurrentTimeInMs.ToString();
            bool isRealCurrencySpent = false;

            // First pass: the transaction counts as a real-currency transaction if any debit is
            // the hard currency item. The loop stops at the first match.
            for (int d = 0; d < transaction.Debits.Count; d++)
            {
                Item item;
                if (ModelManager.Instance.ItemDatabase.TryGetItemById(transaction.Debits[d].ItemId, out item))
                {
                    if (item.Id == global::Zenlevel.HOG.Inventory.Items.CurrencyType.HardCurrency.GetItemId())
                    {
                        isRealCurrencySpent = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < transaction.Debits.Count; i++)
            {
                HOGEventItemOutgoing evt = new HOGEventItemOutgoing();

                Item item;
                // If the item is not in the database, the event is still tracked, but without id,
                // name or subtype.
                if (ModelManager.Instance.ItemDatabase.TryGetItemById(transaction.Debits[i].ItemId, out item))
                {
                    evt.item_id = item.Id;
                    evt.item_name = item.ItemName;
                    evt.item_subtype = item.Type.ToString();
                }

                evt.is_rc_transaction = isRealCurrencySpent ? 1 : 0;
                evt.transaction_id = currentEpoch;
                // Quantities are cast to int for the event.
                evt.item_amount = (int)transaction.Debits[i].Quantity;
                evt.transaction_id = currentEpoch;
                // Reading CurrentLevel here can trigger its lazy recomputation.
                evt.level = CurrentLevel;

                EventStream.Instance.Track(evt);
            }

            for (int i = 0; i < transaction.Credits.Count; i++)
            {
                HOGEventItemIncoming evt = new HOGEventItemIncoming();

                Item item;
                // Credits use the same lookup as debits: an unknown item leaves the id, name and
                // subtype empty.
                if (ModelManager.Instance.ItemDatabase.TryGetItemById(transaction.Credits[i].ItemId, out item))
                {
                    evt.item_id = item.Id;
                    evt.item_name = item.ItemName;
                    evt.item_subtype = item.Type.ToString();
                }

                evt.is_rc_transaction = isRealCurrencySpent ? 1 : 0;
                evt.transaction_id = currentEpoch;
                evt.item_amount = (int)transaction.Credits[i].Quantity;
                evt.transaction_id = currentEpoch;
                evt.level = CurrentLevel;

                EventStream.Instance.Track(evt);
            }
        }

        /// <summary>
        /// Sets the stream's user id from the login payload and then starts the stream. The handler
        /// unsubscribes itself first, so later login signals do not call Run again.
        /// </summary>
        private void OnPlatformLoginHanlder(NetworkLayerManager.LoginJsonPayload payload)
        {
            Signals.Get<PlatformLoginSuccessfulSignal>().RemoveListener(OnPlatformLoginHanlder);
            EventStream.Instance.ContextUid = payload.login_id;
            EventStream.Instance.Run();
        }

        /// <summary>
        /// Each dialog open closes out the previous screen. It reports that screen, the button
        /// selected when it opened, and how long it stayed open, then records the new screen.
        /// Example: screen A opens at 10.0 s and screen B opens at 14.6 s, so A is reported with a
        /// duration of 5, because RoundToInt rounds 4.6 up.
        /// </summary>
        private void OnDialogOpen(IDialogScreenController arg1)
        {
            // On the very first dialog screenId is still null, so nothing is reported.
            if (!string.IsNullOrEmpty(screenId))
            {
                HOGEventButtonClicked button_clicked = new HOGEventButtonClicked();
                button_clicked.element_id = screenId;
                button_clicked.button_id = buttonId;
                button_clicked.duration = Mathf.RoundToInt(Time.unscaledTime - screenOpenTime);

                EventStream.Instance.Track(button_clicked);
            }

            screenId = arg1.ScreenId;

            // If nothing is selected, buttonId keeps its previous value and is reported with the
            // new screen.
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                buttonId = EventSystem.current.currentSelectedGameObject.name;
            }

            screenOpenTime = Time.unscaledTime;
        }

        /// <summary>
        /// Issues the login event, then funnel step 0 "tracking_started" on the first run only,
        /// then a snapshot of the player's stock.
        /// </summary>
        private void BeginTracking()
        {
            TrackLogin();

            if (ModelManager.Instance.IsFirstRun)
            {
                OnFunnelEvent(0, "tracking_started");
            }

            TrackStock();
        }

        /// <summary>
        /// Counts a login by crediting one unit of the login counter item. It then tracks the login
        /// event with that count and a level equal to the sum of the player's values for every
        /// configured chapter. Example: chapter values 3, 5 and 0 give level 8. This sum differs
        /// from the CurrentLevel encoding.
        /// </summary>
        private void TrackLogin()
        {
            if (!initialized || isLoggedIn)
            {
                return; // method always executed, sometimes at wrong moment
            }

            Transaction transaction = new Transaction();
            transaction.Credits.Add(new TransactionElement(loginCountItemId, 1));

            // The login credit is attempted before the count is read for the event.
            TransactionManager.Instance.AttemptTransaction(transaction);

            HOGEventUserLogin evt = new HOGEventUserLogin();

            evt.logincount = (int)ModelManager.Instance.Player.GetItemValue(loginCountItemId, PlayerInventoryType.Inventory);
            int gameEventLevel = 0;

            // Adds up the player's inventory value for each chapter in the narrative config.
            for (int i = 0; i < ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters.Count; i++)
            {
                gameEventLevel += (int)ModelManager.Instance.Player.GetItemValue(ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters[i].ChapterId, PlayerInventoryType.Inventory);
            }

            evt.level = gameEventLevel;

            EventStream.Instance.Track(evt);

            // Set last, so any further call before a logout returns early.
            isLoggedIn = true;
        }

        /// <summary>
        /// Sends one stock event for each item of the listed types that the player holds a positive
        /// amount of. Items with a value of zero or less are skipped. Every event carries the login
        /// count and CurrentLevel.
        /// </summary>
        private void TrackStock()
        {
            ItemType[] items = new ItemType[] {
                ItemType.Item, ItemType.Unlock, ItemType.CurrencyPack, ItemType.Location, 
                ItemType.Loot, ItemType.Character, ItemType.Wallet, ItemType.Chapter, ItemType.Hint, 
                ItemType.ItemPack, ItemType.Tutorial, ItemType.AdToken
            };

            // The login count is read once and shared by all stock events from this snapshot.
            int logincount = (int)ModelManager.Instance.Player.GetItemValue(loginCountItemId, PlayerInventoryType.Inventory);

            for (int j = 0; j < items.Length; j++)
            {
                // Collects the database items of each listed type in turn.
                Item[] its = ModelManager.Instance.ItemDatabase.AllItems(items[j]);

                for (int i = 0; i < its.Length; i++)
                {
                    long itemValue = ModelManager.Instance.Player.GetItemValue(its[i].Id, PlayerInventoryType.Inventory);
                    if (itemValue > 0)
                    {
                        HOGEventStock evt = new HOGEventStock();
                        // The long inventory value is cast to int for the event.
                        evt.item_amount = (int)itemValue;
                        evt.item_id = its[i].Id;
                        evt.item_name = its[i].ItemName;
                        evt.item_subtype = its[i].Type.ToString();
                        evt.logincount = logincount;
                        evt.level = CurrentLevel;

                        EventStream.Instance.Track(evt);
                    }
                }
            }
        }

        /// <summary>
        /// Reports a shop opening with its source and category name.
        /// </summary>
        private void OnOpenShopEvent(string from, ShopCategory shopCategory)
        {
            HOGEventOpenShop evt = new HOGEventOpenShop();
            evt.from = from;
            evt.category = shopCategory.ToString();

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Sends a funnel step both to EventStream and, by name only, to a Unity Analytics custom
        /// event. The step number comes from the caller, and BeginTracking uses 0. firstplay is 1
        /// on the model's first run.
        /// </summary>
        private void OnFunnelEvent(int step, string name)
        {
            HOGEventFunnel evt = new HOGEventFunnel();
            evt.step = step;
            evt.name = name;
            evt.firstplay = ModelManager.Instance.IsFirstRun ? 1 : 0;
            evt.platform_id = ModelManager.Instance.Player.PlayerId;

            EventStream.Instance.Track(evt);

            UnityEngine.Analytics.Analytics.CustomEvent(name);
        }

        /// <summary>
        /// Maps quest states to events: Active sends a quest start, Failed a quest failure and
        /// Unlocked a quest offer. Any other state sends nothing.
        /// </summary>
        private void OnQuestStateSet(Quest quest, QuestState state)
        {
            switch (state)
            {
                case QuestState.Active:
                    HOGEventQuestStart questStart = new HOGEventQuestStart();
                    questStart.character = quest.Character.ItemName;
                    questStart.quest_id = quest.ItemName;

                    EventStream.Instance.Track(questStart);
                    break;
                case QuestState.Failed:
                    HOGEventQuestFailed questFail = new HOGEventQuestFailed();
                    questFail.character = quest.Character.ItemName;
                    questFail.quest_id = quest.ItemName;

                    EventStream.Instance.Track(questFail);
                    break;
                case QuestState.Unlocked:
                    HOGEventQuestOffered questOffered = new HOGEventQuestOffered();
                    questOffered.character = quest.Character.ItemName;
                    questOffered.quest_id = quest.ItemName;

                    EventStream.Instance.Track(questOffered);
                    break;
            }
        }

        /// <summary>
        /// Clears the zoom flag, so later found events report has_zoom = 0.
        /// </summary>
        private void OnCameraZoomedOut()
        {
            zommedIn = false;
        }

        /// <summary>
        /// Sets the zoom flag and reports a zoom event with the scene and location. Chapter and
        /// beat are added only in story mode, and only when the chapter item is found.
        /// </summary>
        private void OnCameraZoomedIn()
        {
            zommedIn = true;

            HOGEventZoom evt = new HOGEventZoom();
            evt.scene_name = GameSessionController.Instance.GameSessionInfo.SessionVO.SceneName;

            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId, out location))
            {
                evt.location = location.ItemName;
            }

            evt.story_mode = GameSessionController.Instance.GameSessionInfo.SessionVO.IsStoryMode ? 1 : 0;

            Chapter chapter;
            if (GameSessionController.Instance.GameSessionInfo.SessionVO.IsStoryMode && ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.ChapterItemId, out chapter))
            {
                evt.chapter = chapter.ItemName;
                // The beat is the player's inventory value for the session's chapter.
                evt.beat = (int)ModelManager.Instance.Player.GetItemValue(chapter.Id, PlayerInventoryType.Inventory);
            }

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Hints from inspectables use a fixed name.
        /// </summary>
        private void OnInspectableHint()
        {
            OnHint("hint_inspectable");
        }

        /// <summary>
        /// UV camera hints use a fixed name.
        /// </summary>
        private void OnCameraUVHint()
        {
            OnHint("hint_uvcamera");
        }

        /// <summary>
        /// Regular hints are reported under their hint item's name.
        /// </summary>
        private void OnHintTriggered(Hint hint)
        {
            OnHint(hint.ItemName);
        }

        /// <summary>
        /// Common hint event. Its duration runs from the last found object, or from the match start
        /// if none was found yet. Its level is the floor of the location's mastery level computed
        /// from the player's location value. Example: a mastery of 3.7 is reported as 3.
        /// </summary>
        private void OnHint(string name)
        {
            HOGEventHintUsed hintEvt = new HOGEventHintUsed();
            hintEvt.item_id = name;
            hintEvt.element_id = GameSessionController.Instance.GameSessionInfo.SessionVO.SceneName;
            hintEvt.duration_since_last_item_found = Mathf.RoundToInt(Time.unscaledTime - objectFoundTimer);
            hintEvt.story_mode = GameSessionController.Instance.GameSessionInfo.SessionVO.IsStoryMode ? 1 : 0;

            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId, out location))
            {
                hintEvt.location = location.ItemName;
                hintEvt.level = Mathf.FloorToInt(location.CalculateMasteryLevel(ModelManager.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory)));
            }
            EventStream.Instance.Track(hintEvt);
        }

        /// <summary>
        /// Reports the end of a game mode. Its duration runs from matchStartTimer, objects_found is
        /// the count since the game mode started, and xp_gain is the session's total score cast to
        /// int.
        /// </summary>
        private void OnGameModeEnded(GameModeType arg1, GameModeEndedVO arg2)
        {
            var gameSessionInfo = GameSessionController.Instance.GameSessionInfo;
            var evt = new HOGEventGameModeEnded();

            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(gameSessionInfo.SessionVO.LocationItemId, out location))
            {
                evt.location = location.ItemName;
            }

            evt.scene_name = gameSessionInfo.SessionVO.SceneName;
            evt.duration = Mathf.RoundToInt(Time.unscaledTime - matchStartTimer);
            evt.objects_found = objectsFound;

            evt.game_mode = gameSessionInfo.SessionVO.HOGGameModeType.ToString();
            evt.story_mode = gameSessionInfo.SessionVO.IsStoryMode ? 1 : 0;
            // success is taken from the ended payload, not from the session.
            evt.success = arg2.Success ? 1 : 0;
            evt.xp_gain = (int)GameSessionController.Instance.GameSessionInfo.ScoreBreakdownVO.TotalScore;

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Keeps requestedHOGTimes in step with the find list: the replaced object's time is
        /// dropped, and the new object's time is recorded. An object already present keeps its
        /// original request time.
        /// </summary>
        private void OnObjectSetUpdated(HiddenObject currentObj, HiddenObject newObj)
        {
            if (null != currentObj && requestedHOGTimes.ContainsKey(currentObj))
            {
                requestedHOGTimes.Remove(currentObj);
            }

            if (null != newObj && !requestedHOGTimes.ContainsKey(newObj))
                requestedHOGTimes.Add(newObj, Time.unscaledTime);
        }

        /// <summary>
        /// Reports a found object with three durations measured from the same timestamp: since the
        /// match start, since the previous find, and since the object was requested. If no request
        /// time was recorded, the match start is used. Example: match start at 100, previous find
        /// at 130, request at 125, found at 140 gives 40, 10 and 15.
        /// </summary>
        private void OnObjectFound(HiddenObject objFound)
        {
            var timer = Time.unscaledTime;
            float objFoundTimer;
            if (!requestedHOGTimes.TryGetValue(objFound, out objFoundTimer))
            {
                objFoundTimer = matchStartTimer;
            }

            var evt = new HOGEventHiddenObjectFound();

            evt.item_id = objFound.Id;
            evt.duration_since_start = Mathf.RoundToInt(timer - matchStartTimer);
            evt.duration_since_last_item_found = Mathf.RoundToInt(timer - objectFoundTimer);
            evt.duration_since_item_was_asked = Mathf.RoundToInt(timer - objFoundTimer);
            evt.has_zoom = zommedIn ? 1 : 0;

            evt.scene_name = GameSessionController.Instance.GameSessionInfo.SessionVO.SceneName;
            evt.story_mode = GameSessionController.Instance.GameSessionInfo.SessionVO.IsStoryMode ? 1 : 0;
            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.LocationItemId, out location))
            {
                evt.location = location.ItemName;
                evt.level = Mathf.FloorToInt(location.CalculateMasteryLevel(ModelManager.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory)));
            }

            Chapter chapter;
            // The chapter is looked up only for chapter ids greater than zero.
            if (GameSessionController.Instance.GameSessionInfo.SessionVO.ChapterItemId > 0 && ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionController.Instance.GameSessionInfo.SessionVO.ChapterItemId, out chapter))
            {
                evt.chapter = chapter.ItemName;
            }

            // The counter and timer are updated after the event is built, so
            // duration_since_last_item_found measures from the previous find.
            objectsFound++;
            objectFoundTimer = timer;

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Starts a new match: the match and last-found timers both take the current time, the
        /// found count goes to zero and stale request times are dropped.
        /// </summary>
        private void OnGameModeStart(GameModeType arg1, IGameModeStartupData arg2)
        {
            matchStartTimer = objectFoundTimer = Time.unscaledTime;
            objectsFound = 0;
            requestedHOGTimes.Clear();
        }

        /// <summary>
        /// Every finished line counts as a step. Skipped lines also count as skips.
        /// </summary>
        private void OnNarrativeLineFinished(bool skip)
        {
            narrativeLineCount++;

            if (skip)
            {
                narrativeLineSkipCount++;
            }
        }

        /// <summary>
        /// Reports a finished dialogue with the line and skip counts since the last dialogue or
        /// phone chat start. The last started narrative FSM name is sent as the id.
        /// </summary>
        private void OnEndDialogue()
        {
            var evt = new HOGEventNarrativeEnd();

            evt.duration = Mathf.RoundToInt(Time.unscaledTime - narrativeStartTime);
            evt.narrative_steps = narrativeLineCount;
            evt.narrative_skips = narrativeLineSkipCount;
            evt.dialogue_id = activeNarrativeFSM;

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Resets the narrative timer and counters for a dialogue.
        /// </summary>
        private void OnStartDialogue()
        {
            narrativeStartTime = Time.unscaledTime;
            narrativeLineCount = 0;
            narrativeLineSkipCount = 0;
        }

        /// <summary>
        /// A phone chat resets the same narrative fields as a dialogue. Its arguments are not used.
        /// </summary>
        private void OnStartPhoneChat(SMSCharacterConfiguration arg1, bool arg2)
        {
            narrativeStartTime = Time.unscaledTime;
            narrativeLineCount = 0;
            narrativeLineSkipCount = 0;
        }

        /// <summary>
        /// Stored for the next narrative end event and kept until another FSM starts.
        /// </summary>
        private void OnStartNarrativeFSM(string arg1)
        {
            activeNarrativeFSM = arg1;
        }

        /// <summary>
        /// Same report as OnEndDialogue, built from the same shared counters and FSM name.
        /// </summary>
        private void OnEndPhoneChat()
        {
            var evt = new HOGEventNarrativeEnd();

            evt.duration = Mathf.RoundToInt(Time.unscaledTime - narrativeStartTime);
            evt.narrative_steps = narrativeLineCount;
            evt.narrative_skips = narrativeLineSkipCount;
            evt.dialogue_id = activeNarrativeFSM;

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Starts scene tracking: it resets the click count, reports the connection state and
        /// classifies the referer, and records sceneStartTime for the scene finished duration.
        /// </summary>
        private void OnGameSessionStart(GameSessionVO sessionVO)
        {
            sessionClicks = 0;

            var evt = new HOGEventSceneStarted();
            evt.session_connection = NetworkLayerManager.Instance.IsSocketConnected() ? "online" : "offline";

            // Referer rules: story mode always gives "story", whatever IsMasteryPlay says. Outside
            // story mode, mastery play gives "mastery" and everything else gives "quest".
            if (!sessionVO.IsStoryMode && sessionVO.IsMasteryPlay)
            {
                evt.referer = "mastery";
            }
            else if (!sessionVO.IsStoryMode && !sessionVO.IsMasteryPlay)
            {
                evt.referer = "quest";
            }
            else
            {
                evt.referer = "story";
            }

            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(sessionVO.LocationItemId, out location))
            {
                evt.location = location.ItemName;
            }

            evt.story_mode = sessionVO.IsStoryMode ? 1 : 0;
            evt.replay = sessionVO.IsReplay ? 1 : 0;

            // The beat is set only for story sessions that are not replays, so replays carry no
            // beat.
            if (sessionVO.IsStoryMode && !sessionVO.IsReplay)
            {
                evt.beat = (int)ModelManager.Instance.Player.GetItemValue(sessionVO.ChapterItemId, PlayerInventoryType.Inventory);
            }

            evt.scene_name = sessionVO.SceneName;

            Chapter chapter;
            // The chapter name is added whenever the chapter item exists, in any mode.
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(sessionVO.ChapterItemId, out chapter))
            {
                evt.chapter = chapter.ItemName;
            }

            if (sessionVO.IsStoryMode && !sessionVO.IsReplay)
            {
                evt.beat = (int)ModelManager.Instance.Player.GetItemValue(sessionVO.ChapterItemId, PlayerInventoryType.Inventory);
            }

            sceneStartTime = Time.unscaledTime;

            EventStream.Instance.Track(evt);
        }

        /// <summary>
        /// Counts the finished scene, and also a finished beat when the session was story mode, not
        /// a replay and successful. It then reports the scene with its click count, its duration
        /// since session start and its total score.
        /// </summary>
        private void OnGameSessionEnded(bool success)
        {
            var gameSessionInfo = GameSessionController.Instance.GameSessionInfo;

            if (gameSessionInfo.SessionVO.IsStoryMode && !gameSessionInfo.SessionVO.IsReplay && success)
            {
                beatsFinished++;
            }

            // Every ended session counts as a played scene, including failures and replays.
            scenesFinished++;

            var evt = new HOGEventSceneFinished();

            evt.session_connection = NetworkLayerManager.Instance.IsSocketConnected() ? "online" : "offline";
            Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(gameSessionInfo.SessionVO.LocationItemId, out location))
            {
                evt.location = location.ItemName;
            }
            evt.story_mode = gameSessionInfo.SessionVO.IsStoryMode ? 1 : 0;

            if (gameSessionInfo.SessionVO.IsStoryMode && !gameSessionInfo.SessionVO.IsReplay)
            {
                evt.beat = (int)ModelManager.Instance.Player.GetItemValue(gameSessionInfo.SessionVO.ChapterItemId, PlayerInventoryType.Inventory);
            }

            evt.replay = gameSessionInfo.SessionVO.IsReplay ? 1 : 0;
            evt.scene_name = gameSessionInfo.SessionVO.SceneName;
            evt.no_clicks = sessionClicks;

            Chapter chapter;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(gameSessionInfo.SessionVO.ChapterItemId, out chapter))
            {
                evt.chapter = chapter.ItemName;
            }

            // Measured from the sceneStartTime set in OnGameSessionStart.
            evt.duration = Mathf.RoundToInt(Time.unscaledTime - sceneStartTime);
            evt.xp_gain = (int)gameSessionInfo.ScoreBreakdownVO.TotalScore;

            EventStream.Instance.Track(evt);

            // Progress may have changed during the scene, so the cached level is cleared for the
            // next read.
            lastCurrentLevel = -1;
        }

        /// <summary>
        /// Reports the end of a play session with its play time, finished beats, played scenes and
        /// the player's current energy value. It only runs while initialized and logged in.
        /// </summary>
        private void TrackLogout()
        {
            if (!initialized || !isLoggedIn)
            {
                return; // method always executed, sometimes at wrong moment
            }

            HOGEventUserLogout evt = new HOGEventUserLogout();

            evt.play_time = Mathf.RoundToInt(Time.unscaledTime - sessionStartTime);
            evt.beats = beatsFinished;
            evt.scenes_played = scenesFinished;
            evt.energy = (int)ModelManager.Instance.Player.GetItemValue(EnergyManager.Instance.EnergyItemId, PlayerInventoryType.Inventory);

            EventStream.Instance.Track(evt);

            // Clearing the flag lets the next resume send a login again.
            isLoggedIn = false;
        }

        /// <summary>
        /// Unity calls this on pause with true and on resume with false. Pausing sends a logout and
        /// resuming starts a new play session with a login, and the isLoggedIn flag keeps repeated
        /// calls from sending duplicate events.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!initialized)
            {
                return; // component not initialized
            }

            if (pauseStatus)
            {
                TrackLogout();
            }
            else
            {
                // On resume a new play session begins: the beat and scene counts and the start
                // time are reset before the login is tracked.
                beatsFinished = 0;
                scenesFinished = 0;
                sessionStartTime = Time.unscaledTime;
                TrackLogin();
            }
        }
    }
}

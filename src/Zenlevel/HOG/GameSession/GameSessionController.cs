/*
 * Runs one play session from request to results, talking to the rest of the game only through
 * Signals registered in Awake. A start request is checked for energy, which leads to a no-energy
 * popup or shop if short, or to an optional booster dialog. The request is then turned into a
 * GameSessionInfo, the scene is loaded, and a story state machine or a game mode is started.
 * Energy is actually paid when the player presses play. Ending credits the score through
 * transactions, waits until every registered end animation has unregistered, then shows results or
 * returns to the main menu. GameSessionInfo stays set after a session ends, so restart and
 * main-menu navigation can read it.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.EnergySystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Scenes;
using Zenlevel.HOG.Shop;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.Timer;
using Source.Zenlevel.HOG.Tracking;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI.Metagame.Boosters;
using HOG.UI.HiddenObject;
using UnityEngine;

namespace Zenlevel.HOG.GameSession
{
    public class GameSessionController : ASingleton<GameSessionController>
    {
        public GameSessionInfo GameSessionInfo { get; private set; }

        /// <summary>
        /// Ids of animations that must finish before the results dialog opens. Being a set, a
        /// duplicate registration counts once and a single unregister clears it.
        /// </summary>
        private HashSet<string> pendingAnimations = new HashSet<string>();

        public bool Running { get { return running; } }

        protected override void Awake()
        {
            base.Awake();
            // Every listener added here has a matching removal in OnDestroy; a listener added to
            // one list but not the other would outlive this object.
            Signals.Get<StartGameSessionSignal>().AddListener(OnStartGameSession);
            Signals.Get<RestartGameSessionSignal>().AddListener(OnRestartGameSession);
            Signals.Get<EndGameSessionSignal>().AddListener(OnEndGameSession);
            Signals.Get<ReturnToMainMenuSignal>().AddListener(OnReturnToMainMenu);
            Signals.Get<CameraHintShowSignal>().AddListener(OnCameraHint);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
            Signals.Get<ScoreUpdatedSignal>().AddListener(OnScoreUpdated);
            Signals.Get<PlayerStartedGameSignal>().AddListener(OnPlayerPressedPlay);
            Signals.Get<SessionAnimationRegisterSignal>().AddListener(OnAnimationRegister);
            Signals.Get<SessionAnimationUnregisterSignal>().AddListener(OnAnimationUnregister);
        }

        void OnDestroy()
        {
            Signals.Get<StartGameSessionSignal>().RemoveListener(OnStartGameSession);
            Signals.Get<RestartGameSessionSignal>().RemoveListener(OnRestartGameSession);
            Signals.Get<EndGameSessionSignal>().RemoveListener(OnEndGameSession);
            Signals.Get<ReturnToMainMenuSignal>().RemoveListener(OnReturnToMainMenu);
            Signals.Get<CameraHintShowSignal>().RemoveListener(OnCameraHint);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
            Signals.Get<ScoreUpdatedSignal>().RemoveListener(OnScoreUpdated);
            Signals.Get<PlayerStartedGameSignal>().RemoveListener(OnPlayerPressedPlay);
            Signals.Get<SessionAnimationRegisterSignal>().RemoveListener(OnAnimationRegister);
            Signals.Get<SessionAnimationUnregisterSignal>().RemoveListener(OnAnimationUnregister);
        }

        void OnStartGameSession(GameSessionVO gameSessionVO)
        {
            // This only checks energy. The cost is deducted later, in OnPlayerPressedPlay.
            if (HasEnoughEnergy(gameSessionVO))
            {
                // Story sessions and sessions started from the Quests screen skip the booster
                // dialog.
                if (gameSessionVO.IsStoryMode || gameSessionVO.Destination == NavbarDestination.Quests)
                {
                    StartGame(gameSessionVO);
                }
                else
                {
                    OpenBoosterDialog(gameSessionVO);
                }
            }
            else
            {
                // With too little energy, this looks for any energy currency pack the player holds
                // at least one of. If one exists the no-energy popup opens; otherwise the shop
                // opens on its Energy category.
                List<CurrencyPack> currencyPacks = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<CurrencyPack>(
                    ItemType.CurrencyPack);
                bool hasEnergyCurrencyPack = false;
                for (int i = 0; i < currencyPacks.Count; i++)
                {
                    CurrencyPack pack = currencyPacks[i];

                    if (pack.CurrencyType != CurrencyType.Energy)
                    {
                        continue;
                    }

                    if (ModelManager.Instance.Player.GetItemValue(pack.Id, PlayerInventoryType.Inventory) > 0)
                    {
                        hasEnergyCurrencyPack = true;
                        break;
                    }
                }

                if (hasEnergyCurrencyPack)
                {
                    UIManager.Instance.OpenDialog("NoEnergyPopup");
                }
                else
                {
                    ShopDialogProperties shopProps = new ShopDialogProperties(ShopCategory.Energy, "game_session_controller")
                    {
                        IsPopup = true
                    };
                    UIManager.Instance.OpenDialog<ShopDialogProperties>("ShopDialog", shopProps);
                }
            }
        }

        void OpenBoosterDialog(GameSessionVO gameSessionVO)
        {
            // The dialog is handed StartGame as a callback, so the session only begins when the
            // dialog invokes it.
            BoosterDialogProperties boosterProperties = new BoosterDialogProperties
            {
                GameSessionVo = gameSessionVO,
                StartSessionAction = StartGame,
                DialogPriority = DialogPriority.ForceForeground
            };
            UIManager.Instance.OpenDialog<BoosterDialogProperties>("BoosterDialog", boosterProperties);
        }

        bool HasEnoughEnergy(GameSessionVO sessionVO)
        {
            return EnergyManager.Instance.HasEnoughEnergy(sessionVO.LocationItemId);
        }

        void OnRestartGameSession()
        {
            if (GameSessionInfo == null)
            {
                HogLog.LogWarning("This was not suposed to happen, cannot restart an empty gameSession", LogChannel.Gameplay);
                return;
            }

            // A restart reuses the previous request object, including anything added to it during
            // play.
            StartGame(GameSessionInfo.SessionVO);
        }

        void StartGame(GameSessionVO sessionVO)
        {
            // GameSessionInfo must exist before TriggerSceneLoad, which reads it whether it runs
            // at once or from the animation callback.
            CreateSessionInfo(sessionVO);
            running = true;
            Signals.Get<BlockSignal> ().Dispatch (false);

            // When a UI element triggered the start, the scene load waits for the energy-consume
            // animation to finish. That animation only shows the cost; nothing is paid here.
            if (sessionVO.TriggerUIElement != null)
            {
                FlyingElementVO flyingElement = new FlyingElementVO();
                flyingElement.AmountDelta = EnergyManager.Instance.GetLocationEnergyCost(sessionVO.LocationItemId);
                flyingElement.Destination = sessionVO.TriggerUIElement;
                flyingElement.PingWhenFinished = true;
                flyingElement.ElementFinishedAnimating += vo => { TriggerSceneLoad(); };

                flyingElement.Currency = CurrencyType.Energy;
                Signals.Get<AnimateCurrencyConsumeSignal>().Dispatch(flyingElement);
            }
            else
            {
                TriggerSceneLoad();
            }
        }

        void Update()
        {
            if (!running)
            {
                return;
            }

            // A timer value below zero ends the session as a failure with the results screen
            // allowed. OnEndGameSession clears running, which stops this check.
            if (GameSessionInfo != null && GameSessionInfo.SessionTimer != null && GameSessionInfo.SessionTimer.CurrentTime() < 0f)
            {
                Signals.Get<EndGameSessionSignal>().Dispatch(false, false);
            }
        }

        void TriggerSceneLoad()
        {
            // The location is announced and UI hidden before the scene load begins.
            Signals.Get<LocationSetForSessionSignal>().Dispatch(GameSessionInfo.SessionVO.LocationItemId);
            UIManager.Instance.HideAll(false);
            Signals.Get<UnblockSignal>().Dispatch();
            

            // OnSceneLoaded runs after the scene and both extra loader operations finish.
            HOGSceneManager.Instance.Load
            (
                GameSessionInfo.SessionVO.SceneName,
                OnSceneLoaded,
                new ISceneLoaderAsyncOp[]
                {
                    new UILoaderAsyncOp(true, false, true, true,true),
                    new StoryplayFSMLoaderAsyncOp(GameSessionInfo.SessionVO)
                },
                false,
                null,
                "_local"
            );
        }

        /// <summary>
        /// Called when the scene loading has finished, and we can initiate the play experience.
        /// </summary>
        void OnSceneLoaded()
        {
            // Story sessions instantiate the state machine prefab held on the request. StoryFSM
            // must therefore be set before the load completes.
            if (GameSessionInfo.SessionVO.IsStoryMode)
            {
                StateMachineComponent storyFSM = GameObject.Instantiate(GameSessionInfo.SessionVO.StoryFSM);
                storyFSM.gameObject.name = "storyFSM_" + GameSessionInfo.SessionVO.StoryFSM.name;
                storyFSM.Initialize();
            }
            else
            {
                HOGameModeData gameModeData = null;
                // Extra game-mode data is only sent when a specific HOG mode type is set;
                // otherwise the game mode receives null.
                if (GameSessionInfo.SessionVO.HOGGameModeType != HOGGameModeType.None)
                {
                    gameModeData = new HOGameModeData(GameSessionInfo.SessionVO.HOGGameModeType);
                }

                Signals.Get<StartGameModeSignal>().Dispatch(GameSessionInfo.SessionVO.GameMode, gameModeData);

                // Timers stay paused in non-story sessions until the player presses play.
                ASingleton<TimerManager>.Instance.Pause();
            }

            Signals.Get<GameReadyToBeginSignal>().Dispatch();
        }

        /// <summary>
        /// Called when the game mode has finished initialising and the player has pressed play and we need to let the
        /// gameMode know the game is about to start.
        /// </summary>
        void OnPlayerPressedPlay()
        {
            // Energy is paid here, when play is pressed. A failed payment is only logged, and the
            // session continues.
            if (!EnergyManager.Instance.PayLocationEnergyCost(GameSessionInfo.SessionVO.LocationItemId))
            {
                HogLog.LogError("Could not complete energy transaction. Player is playing for free!", LogChannel.Profile);
            }

            // Non-story sessions start their session timer now, which Update then watches for
            // expiry.
            if (!GameSessionInfo.SessionVO.IsStoryMode)
            {
                GameSessionInfo.StartTimer();
                Signals.Get<DisplayGameNotificationSignal>().Dispatch(new GameNotificationVO(
                    GameSessionInfo.SessionVO.HOGGameModeType, 
                    GameSessionInfo.SessionVO.LocationItemId, 
                    null, 
                    0.5f, 
                    2f));
            }
            else
            {
                ASingleton<TimerManager>.Instance.Resume();
            }
        }

        void OnCameraHint(HiddenObject obj, Sprite sprite)
        {
            // Hints accumulate on the request object for the whole session.
            GameSessionInfo.SessionVO.hints.Add(new GameSessionVO.CameraHint(sprite, obj.LocaId));
        }

        void OnEndGameSession(bool playthruSuccesful, bool ignoreResultsScreen)
        {
            // The order matters. Clearing running stops the timer check in Update. Consolidating
            // before GameSessionEndedSignal means listeners already see the final score.
            ASingleton<QuestManager>.Instance.EndSession(GameSessionInfo.SessionVO.GameMode, playthruSuccesful);
            running = false;

            ConsolidateSessionInfo();
            
            Signals.Get<GameSessionEndedSignal>().Dispatch(playthruSuccesful);

            // Skipping results, or a restricted story-beat progression, goes straight back to the
            // main menu. Otherwise results wait for any pending animations.
            if (ignoreResultsScreen || ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
            {
                Signals.Get<ReturnToMainMenuSignal>().Dispatch();
            }
            else if (pendingAnimations.Count > 0)
            {
                StartCoroutine(YieldForEndUI());
            }
            else
            {
                ShowSessionEndedUI();
            }
        }

        IEnumerator YieldForEndUI()
        {
            // Polls once per frame until every registered animation has unregistered.
            while (pendingAnimations.Count > 0)
            {
                yield return null;
            }

            ShowSessionEndedUI();
        }

        
        void OnReturnToMainMenu()
        {
            UIManager.Instance.HideAll(false);

            HOGSceneManager.Instance.Load(
                "Metagame",
                () =>
                {
                    // Runs after the Metagame scene loads. GameSessionInfo is dereferenced here,
                    // so a session must have been created before this signal fires.
                    if (GameSessionInfo.SessionVO != null && GameSessionInfo.SessionVO.Destination != NavbarDestination.None)
                    {
                        Signals.Get<NavigateToScreenSignal>().Dispatch(GameSessionInfo.SessionVO.Destination);
                    }
                },
                new[] { new UILoaderAsyncOp(false, true, true, true, true) },
                false,
                "Loader",
                "_local");
        }

        void OnGameModeEnded(GameModeType gameMode, GameModeEndedVO endVo)
        {
            // Only non-story sessions end when their game mode ends, and their results screen is
            // never skipped.
            if (!GameSessionInfo.SessionVO.IsStoryMode)
            {
                OnEndGameSession(endVo.Success, false);
            }
        }

        void ShowSessionEndedUI()
        {
            HOGResultsDialogProperties properties = new HOGResultsDialogProperties();
            properties.GameSessionInfo = GameSessionInfo;
            properties.IsPopup = true;
            UIManager.Instance.OpenDialog<HOGResultsDialogProperties>("HOGResultsDialog", properties);
        }

        void OnScoreUpdated(HiddenObject foundObject, long score, ScoreBreakdownVO scoreBreakdownVo)
        {
            // Each update replaces the breakdown, so the last one received supplies the TotalScore
            // credited in ConsolidateSessionInfo.
            GameSessionInfo.ScoreBreakdownVO = scoreBreakdownVo;
        }

        void OnAnimationRegister(string id)
        {
            pendingAnimations.Add(id);
        }

        void OnAnimationUnregister(string id)
        {
            pendingAnimations.Remove(id);
        }

        void CreateSessionInfo(GameSessionVO sessionVO)
        {
            // The player's inventory value for the location item serves as the score before this
            // session, kept for the results dialog.
            long previousScore = ModelManager.Instance.Player.GetItemValue(sessionVO.LocationItemId, PlayerInventoryType.Inventory);
            GameSessionInfo = new GameSessionInfo(sessionVO)
            {
                PreviousScore = previousScore,
                ScoreBreakdownVO = new ScoreBreakdownVO()
            };
        }

        void ConsolidateSessionInfo()
        {   
            // Non-story sessions credit TotalScore both to the game mode's score item and to the
            // location item, in one transaction. An id of -1 skips that credit.
            if (!GameSessionInfo.SessionVO.IsStoryMode)
            {
                int id = ConfigManager.Instance.GameModeScore[GameSessionInfo.SessionVO.GameMode];
                Transaction transaction = new Transaction();

                if (id != -1)
                {
                    transaction.Credits.Add(new TransactionElement()
                    {
                        ItemId = id,
                        Quantity = GameSessionInfo.ScoreBreakdownVO.TotalScore
                    });
                }

                id = GameSessionInfo.SessionVO.LocationItemId;

                if (id != -1)
                {
                    transaction.Credits.Add(new TransactionElement()
                    {
                        ItemId = id,
                        Quantity = GameSessionInfo.ScoreBreakdownVO.TotalScore
                    });
                }

                TransactionManager.Instance.AttemptTransaction(transaction);
            }
            else
            {
                // Story progress cannot be saved without a chapter, so a -1 chapter id ends
                // consolidation here.
                if (GameSessionInfo.SessionVO.ChapterItemId == -1)
                {
                    HogLog.LogError("Chapter ID for this session is -1, will not save progress!", LogChannel.Profile);
                    return;
                }

                Chapter chapter;
                ModelManager.Instance.ItemDatabase.TryGetItemById(GameSessionInfo.SessionVO.ChapterItemId, out chapter);

                // The chapter's inventory value is the index of the next story beat. For a value
                // of 2, beat 2's score is used, and a successful save logs the achieved level as
                // the chapter name followed by _3.
                long prevChapterIndex = ModelManager.Instance.Player.GetItemValue(chapter.Id, PlayerInventoryType.Inventory);

                int storybeatScore = 0;
                StoryBeat nextStoryBeat;
                if (chapter.TryGetStoryBeatConfigByIndex((int)prevChapterIndex, out nextStoryBeat))
                {
                    storybeatScore = nextStoryBeat.Score;
                }

                // Story sessions show only the story beat's score, which is 0 when no beat exists
                // at that index.
                GameSessionInfo.ScoreBreakdownVO = new ScoreBreakdownVO();
                GameSessionInfo.ScoreBreakdownVO.TotalScore = storybeatScore;

                //when playing a replay mode, allways keep the previous score
                //dont allow to progress on chapter when the player has StoryBeat restricted (e.g. allow replay only)
                if (GameSessionInfo.SessionVO.IsReplay)
                {
                    return;
                }

                // Only non-replay story sessions reach this point.
                Transaction tr = new Transaction();

                // The chapter advances by one only when story-beat progression is unrestricted.
                // The location is still credited the beat score either way.
                if (!ASingleton<RestrictionManager>.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
                {
                    tr.Credits.Add(new TransactionElement(GameSessionInfo.SessionVO.ChapterItemId, 1));
                }

                tr.Credits.Add(new TransactionElement(GameSessionInfo.SessionVO.LocationItemId, storybeatScore));
                // The level event is tracked only when the transaction succeeds.
                if (TransactionManager.Instance.AttemptTransaction(tr))
                {
                    TrackingRelay.LogAchievedLevelEvent(string.Format("{0}_{1}", chapter.ItemName, prevChapterIndex + 1));
                }
            }
        }
        

        /// <summary>
        /// True from StartGame until OnEndGameSession, and gates the timer check in Update.
        /// </summary>
        bool running;
    }

    /// <summary>
    /// Cheat menu entry that ends the session as a success with results shown, then toggles the
    /// cheat menu.
    /// </summary>
    public class GameSessionCheats:CheatMenu.CheatMenu.Item
    {
        [CheatMenu.CheatMenu.Button("End Game Session")]
        public void EndGameSession()
        {
            Signals.Get<EndGameSessionSignal>().Dispatch(true, false);
            CheatMenu.CheatMenu.Instance.ToggleShow();
        }

    }
}

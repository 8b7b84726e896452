/*
 * Base MonoBehaviour for a game mode that is started and stopped by signals. Awake subscribes to
 * StartGameModeSignal and EndGameModeSignal for the component's whole lifetime, removing them only
 * in OnDestroy, so even a disabled mode reacts to them. A start signal whose mode matches Type
 * hands the payload to the subclass's Setup, then StartGameMode shows the configured UI panels and
 * dispatches GameModeStartedSignal. EndGameMode clears the data, waits for an optional delay,
 * hides the panels and dispatches GameModeEndedSignal. Subclasses put their own subscriptions in
 * SetAllListeners and RemoveAllListeners, and the isListeningToEvents flag stops them from being
 * applied twice across OnEnable, OnDisable, start and end.
 */
using System.Collections;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public abstract class AGameMode<T> : MonoBehaviour where T : IGameModeStartupData
    {
        /// <summary>
        /// Looked up from ConfigManager on every access, using the current gameModeType; it can be
        /// null, which ShowUIScreens and HideUIScreens check for.
        /// </summary>
        protected GameModeUIConfig gameModeScreens => ASingleton<ConfigManager>.Instance.UIConfig.GetGameModeUIConfig(gameModeType);

        public T CurrentGameModeData { get; protected set; }

        /// <summary>
        /// Becomes true once Setup stores non-null data and, for a reference-type T, false again
        /// after EndGameMode resets the data to default.
        /// </summary>
        public bool IsSetup => CurrentGameModeData != null;

        public GameModeType Type
        {
            get
            {
                return gameModeType;
            }
            set
            {
                gameModeType = value;
            }
        }

        /// <summary>
        /// Set only after GameModeStartedSignal has been dispatched, so handlers of that signal
        /// still read false.
        /// </summary>
        public bool GameModeRunning { get; private set; }

        public bool StartIfEnabled
        {
            get
            {
                return startIfEnabled;
            }
            set
            {
                startIfEnabled = value;
            }
        }

        [SerializeField]
        protected GameModeType gameModeType;

        [SerializeField]
        protected bool startIfEnabled;

        [SerializeField]
        protected bool listenWhileDisabled;

        /// <summary>
        /// Seconds to wait before hiding panels and dispatching GameModeEndedSignal; zero or less
        /// means both happen inside the EndGameMode call, because the coroutine runs synchronously
        /// until its first yield.
        /// </summary>
        [SerializeField]
        protected float delayBeforeEndSession;

        /// <summary>
        /// Tracks whether subclass listeners are attached, so they are added or removed at most
        /// once per transition.
        /// </summary>
        protected bool isListeningToEvents;

        protected virtual void Awake()
        {
            SetGameModeListeners();
        }

        protected virtual void OnDestroy()
        {
            // Called directly rather than through TryRemoveAllListeners, so subclass overrides
            // must be safe to run when nothing is subscribed.
            RemoveAllListeners();
            RemoveGameModeListeners();
        }

        protected virtual void Start()
        {
            // A mode started this way never goes through Setup, so CurrentGameModeData keeps its
            // default value.
            if (startIfEnabled)
            {
                StartGameMode();
            }
        }

        protected virtual void OnEnable()
        {
            TrySetAllListeners();
        }

        protected virtual void OnDisable()
        {
            // With listenWhileDisabled set, subclass listeners stay attached while the component
            // is disabled.
            if (!listenWhileDisabled)
            {
                TryRemoveAllListeners();
            }
        }

        protected virtual void SetAllListeners()
        {
        }

        protected virtual void RemoveAllListeners()
        {
        }

        private void TrySetAllListeners()
        {
            if (!isListeningToEvents)
            {
                SetAllListeners();
                isListeningToEvents = true;
            }
        }

        private void TryRemoveAllListeners()
        {
            if (isListeningToEvents)
            {
                RemoveAllListeners();
                isListeningToEvents = false;
            }
        }

        private void SetGameModeListeners()
        {
            Signals.Get<StartGameModeSignal>().AddListener(OnStartGameMode);
            Signals.Get<EndGameModeSignal>().AddListener(OnEndGameMode);
        }

        private void RemoveGameModeListeners()
        {
            Signals.Get<StartGameModeSignal>().RemoveListener(OnStartGameMode);
            Signals.Get<EndGameModeSignal>().RemoveListener(OnEndGameMode);
        }

        private void OnStartGameMode(GameModeType mode, IGameModeStartupData gameModeData)
        {
            if (mode == Type)
            {
                // The runtime type must equal T exactly, so a payload of a derived type is
                // rejected and logged; a null payload is accepted and passed to Setup as null.
                if (gameModeData == null || gameModeData.GetType() == typeof(T))
                {
                    Setup((T)gameModeData);
                    StartGameMode();
                }
                else
                {
                    HogLog.LogError("[AGameMode] GameMode payload is of wrong type!", LogChannel.Gameplay);
                }
            }
        }

        private void OnEndGameMode(GameModeType mode)
        {
            if (mode == Type)
            {
                EndGameMode();
            }
        }

        public abstract void Setup(T gameModeData);

        protected virtual GameModeEndedVO ValidateSessionEnd()
        {
            return new GameModeEndedVO(true);
        }

        public virtual void StartGameMode()
        {
            HogLog.LogRelease("Starting game mode " + Type.ToString(), LogChannel.Gameplay);
            // Listeners are attached here as well, so a mode started while its component is
            // disabled still receives its events.
            TrySetAllListeners();
            ShowUIScreens();
            Signals.Get<GameModeStartedSignal>().Dispatch(Type, CurrentGameModeData);
            GameModeRunning = true;
        }

        protected virtual void EndGameMode(GameModeEndedVO endVo = null)
        {
            HogLog.LogRelease("Ending game mode " + Type.ToString(), LogChannel.Gameplay);
            TryRemoveAllListeners();
            GameModeRunning = false;
            // Data is cleared before the coroutine runs, so a ValidateSessionEnd override can no
            // longer read CurrentGameModeData.
            CurrentGameModeData = default(T);
            StartCoroutine(WaitEndGameMode(endVo));
        }

        private IEnumerator WaitEndGameMode(GameModeEndedVO endVo)
        {
            if (delayBeforeEndSession > 0f)
            {
                yield return new WaitForSeconds(delayBeforeEndSession);
            }
            HideUIScreens();
            // When no result was passed to EndGameMode, ValidateSessionEnd supplies one, which
            // defaults to success.
            Signals.Get<GameModeEndedSignal>().Dispatch(Type, endVo ?? ValidateSessionEnd());
        }

        protected virtual void ShowUIScreens()
        {
            if (!(gameModeScreens == null))
            {
                for (int i = 0; i < gameModeScreens.PanelIds.Length; i++)
                {
                    ASingleton<UIManager>.Instance.ShowPanel(gameModeScreens.PanelIds[i]);
                }
            }
        }

        protected virtual void HideUIScreens()
        {
            if (!(gameModeScreens == null))
            {
                for (int i = 0; i < gameModeScreens.PanelIds.Length; i++)
                {
                    ASingleton<UIManager>.Instance.HidePanel(gameModeScreens.PanelIds[i]);
                }
            }
        }
    }
}

/*
 * Runs the shared rules of a hidden-object round that the other modes build on. Setup stores the
 * round data and loads the mode config, StartGameMode starts a game-time timer, and the listeners
 * route tapped objects and closed photo-clue panels into the round. A correct tap marks the object
 * found and broadcasts signals. Once every object is found, a coroutine waits for any open
 * photo-clue panel to close, then adds a time bonus and raises ModeSucceeded. The waiting flag is
 * shared by the tap handler, the panel-closed handler and that coroutine.
 */
using System.Collections;
using System.Linq;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI;
using UnityEngine;
using Zenlevel.HOG.UI.Loading;
using DG.Tweening;

namespace Zenlevel.HOG.GameMode
{
    public class HOGCompetitiveMode : IHOGModeVariation
    {
        protected HOGameModeData currentGameModeData;

        protected HOGModeConfig hogModeConfig;
        protected HOGTimer timer;
        /// <summary>
        /// Set while a photo-clue panel opened by a tap is on screen; taps are ignored until the
        /// panel-closed signal clears it.
        /// </summary>
        private bool waitForPhotoCluePanel;

        public event System.Action ModeSucceeded;
        public event System.Action ModeFailed;

        public virtual void AddListeners()
        {
            Signals.Get<ObjectTappedSignal>().AddListener(OnObjectTapped);
            Signals.Get<CameraPhotoCluePanelClosedSignal>().AddListener(OnCameraPhotoCluePanelClosed);
        }

        public virtual void RemoveListeners()
        {
            Signals.Get<ObjectTappedSignal>().RemoveListener(OnObjectTapped);
            Signals.Get<CameraPhotoCluePanelClosedSignal>().RemoveListener(OnCameraPhotoCluePanelClosed);
        }

        public virtual void StartGameMode()
        {
            timer = new HOGTimer();
            timer.HOGTimerType = HOGTimerType.GameTime;
            timer.Start();
        }

        public virtual void EndGameMode()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public virtual void Update()
        {}
        
        public virtual GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.CompetitiveModeScreens;
        }
        
        /// <summary>
        /// Must run before the listeners fire or a subclass reads the config, since the round data
        /// and config are first assigned here.
        /// </summary>
        public virtual void Setup(HOGameModeData gameModeData)
        {
            currentGameModeData = gameModeData;
            hogModeConfig = ConfigManager.Instance.HOGModeConfig;
        }

        protected virtual void OnObjectTapped(HiddenObject foundObject, bool pickObject)
        {
            if(waitForPhotoCluePanel)
                return;

            if (!currentGameModeData.CurrentObjects.Contains(foundObject))
            {
                Signals.Get<WrongObjectTappedSignal>().Dispatch(foundObject);
                return;
            }

            var nextObject = currentGameModeData.ObjectFound(foundObject);

            Signals.Get<ObjectSetUpdatedSignal>().Dispatch(foundObject, nextObject);
            foundObject.Found(pickObject);
            Signals.Get<ObjectFoundSignal>().Dispatch(foundObject);

            waitForPhotoCluePanel = false;

            if(currentGameModeData != null && currentGameModeData.CameraHintsListConfig != null)
            {
                Sprite photo_clue_art = null;
                // Only objects with a photo-clue sprite open the panel and hold back the end of
                // the round; other objects let completion go ahead at once.
                if(currentGameModeData.CameraHintsListConfig.TryGetSprite(foundObject.Id, out photo_clue_art))
                {
                    waitForPhotoCluePanel = true;
                    Signals.Get<CameraHintShowSignal>().Dispatch(foundObject, photo_clue_art);
                }
            }

            if (currentGameModeData.FoundAllObjects)
            {
                // The class is not a MonoBehaviour, so the wait runs as a coroutine on the UI
                // manager. It ends the round as soon as the flag is clear, which is at once when
                // no panel opened.
                UIManager.Instance.StartCoroutine(WaitForPhotoCluePanelCo());
            }
        }

        IEnumerator WaitForPhotoCluePanelCo()
        {
            while(waitForPhotoCluePanel == true)
            {
                yield return null;
            }

            CalculateBonus();
            Succeeded();
        }

        private void OnCameraPhotoCluePanelClosed()
        {
            waitForPhotoCluePanel = false;
        }

        /// <summary>
        /// Each event is raised only when something has subscribed, so a mode with no subscribers
        /// ends without effect.
        /// </summary>
        protected void Failed()
        {
            if (ModeFailed != null)
                ModeFailed.Invoke();
        }

        protected void Succeeded()
        {
            if (ModeSucceeded != null)
                ModeSucceeded.Invoke();
        }

        protected virtual void CalculateBonus()
        {
            // With no timer, elapsed is 0 and the bonus is the curve value at 0.
            var elapsed = timer != null ? timer.CurrentTime() : 0;
            // Elapsed time is scaled by MaxTime into the curve input. For example, 30 elapsed with
            // MaxTime 120 evaluates the curve at 0.25, and a curve value of 0.8 with MaxScoreBonus
            // 1000 adds 800 points; the cast to long drops any fraction.
            var timeBonus = hogModeConfig.TimeScoreCurve.Evaluate(elapsed / hogModeConfig.MaxTime);

            var totalBonus = timeBonus * hogModeConfig.MaxScoreBonus;

            Signals.Get<ScoreAddedSignal>().Dispatch((long)totalBonus, ScoreType.Time);
        }

        public const long GAME_TIMER_ID = 1;
    }
}

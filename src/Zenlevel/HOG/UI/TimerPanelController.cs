/*
 * Shows the session's game-time countdown as mm:ss. It keeps the GameTime timer from
 * HOGTimerStartedSignal and updates the text only when the time changes. The timer's box is hidden
 * in story-mode sessions, and the text shakes on a timer warning.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    
    [RequireComponent(typeof (RectTransform))]
    public class TimerPanelController : APanelScreenController
    {
        private HOGTimer timer;

        [SerializeField]
        private Text timerText;

        /// <summary>
        /// Starts at positive infinity, so the first frame with a timer always writes the text.
        /// </summary>
        private float lastTime = float.PositiveInfinity;

        private HOGameModeData hoGameModeData;
        



        public override void AddListeners()
        {
            Signals.Get<HOGTimerStartedSignal>().AddListener(OnTimerStarted);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<HOGTimerModeWarning>().AddListener(OnTimerModeWarning);
        }

        public override void RemoveListeners()
        {
            Signals.Get<HOGTimerStartedSignal>().RemoveListener(OnTimerStarted);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<HOGTimerModeWarning>().RemoveListener(OnTimerModeWarning);
        }

        private void OnTimerModeWarning()
        {
            // A one-second shake with strength 5.5 on each axis, vibrato 10 and randomness 90,
            // without snapping and fading out at the end.
            timerText.transform.DOShakePosition(1,new Vector3(5.5f,5.5f,5.5f),10,90,false,true);
        }

        private void OnGameModeStarted(GameModeType gameModeType, IGameModeStartupData hoGameModeData)
        {
            if (ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.IsStoryMode)
            {
                // The parent object is toggled, so the whole timer box hides in story mode and
                // reappears in other sessions.
                timerText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                timerText.transform.parent.gameObject.SetActive(true);
            }
        }

        private void OnTimerStarted(HOGTimer timer)
        {
            // Only the GameTime timer is shown; other timer types leave the current one in place.
            if (timer.HOGTimerType == HOGTimerType.GameTime)
            {
                this.timer = timer;
            }
        }


        private void Update()
        {
            if (timer != null)
            {
                var currentTime = timer.CurrentTime();
                if (!lastTime.Equals(currentTime))
                {
                    // For 125.7 seconds: minutes = 2 and seconds = 5, shown as "02:05". A negative
                    // value is clamped up to 0, so such a time shows as "00".
                    var minutes = Mathf.Floor(currentTime/60);
                    var seconds = Mathf.Floor(currentTime%60);
                    timerText.text = string.Format("{0:00}:{1:00}",Mathf.Clamp(minutes,0,minutes),Mathf.Clamp(seconds,0,seconds) );
                }
                lastTime = currentTime;
            }
            
        }
    }
}

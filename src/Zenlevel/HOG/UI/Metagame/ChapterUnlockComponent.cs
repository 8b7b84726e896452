/*
 * Shows the locked-chapter blocker on the story map: the chapter number, a countdown or hint text
 * and a pulsing circle once the unlock is owned. Setup stores the unlock, chapter and
 * accessibility, then chooses the text from whether the player owns the unlock item and from the
 * state of its timer. Timer listeners are attached only while a timer is counting down and are
 * removed when it finishes. A finish runs Setup again, as do Refresh, a purchase and every
 * OnChapterUnlocked signal. OnBlockerClick starts the timer, buys the unlock, opens the unlock
 * popup or navigates to the chapter, depending on the same state.
 */
using System;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
    public class ChapterUnlockComponent : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Text chapterNumberLabel;

        [SerializeField]
        private Text timerLabel;

        [SerializeField]
        private Image growCircle;

        [SerializeField]
        private float focusAnimationTime = 2f;

        private Unlock unlock;
        private int chapter;
        private bool isAccessible;
        /// <summary>
        /// Guards AddTimeListeners, so repeated OnEnable or Setup calls don't subscribe twice to
        /// the same timer.
        /// </summary>
        private bool hasTimerRunning;

        private Tweener circleGrowTween;
        private Tweener circleAlphaTween;
        
        void OnEnable()
        {
            AddTimeListeners();
            Signals.Get<OnChapterUnlocked>().AddListener(OnChapterUnlocked);
        }

        void OnDisable()
        {
            RemoveTimeListeners();
            Signals.Get<OnChapterUnlocked>().RemoveListener(OnChapterUnlocked);
            AnimateCircle(false);
        }

        void AddTimeListeners()
        {
            if (unlock != null && !hasTimerRunning && unlock.Timer != null)
            {
                unlock.Timer.OnStateChanging += TimerOnOnStateChanging;
                unlock.Timer.OnTick += TimerOnOnTick;

                hasTimerRunning = true;    
                // These calls run straight away so the label shows the remaining time at once, and
                // a timer that is already done is handled without waiting for an event.
                TimerOnOnTick(unlock.Timer);
                TimerOnOnStateChanging(unlock.Timer);
            }

            
        }

        void RemoveTimeListeners()
        {
            if (unlock != null && unlock.Timer != null)
            {
                unlock.Timer.OnStateChanging -= TimerOnOnStateChanging;
                unlock.Timer.OnTick -= TimerOnOnTick;

                hasTimerRunning = false;    
            }

            
        }

        /// <summary>
        /// Runs Setup again with the stored unlock and chapter and a new accessibility flag; the
        /// error is logged only if Setup was never called.
        /// </summary>
        public void Refresh(bool isAccessible)
        {
            if (unlock != null)
            {
                Setup(unlock, chapter, isAccessible);
            }
            else
            {
                Zenlevel.Logging.HogLog.LogError("Unlock was never set for chapter unlock component!", Logging.LogChannel.UI);
            }
        }

        public void Setup(Unlock unlock, int chapter, bool isAccessible)
        {
            this.chapter = chapter;
            this.unlock = unlock;
            this.isAccessible = isAccessible;
            //Setup chapter labels
            chapterNumberLabel.text = string.Format("[{0}]", chapter);
            //Setup timer
            SetAccessibility(isAccessible);


            // Owning the unlock item takes precedence over any timer state.
            if (ModelManager.Instance.Player.HasItem(unlock.Id))
            {
                timerLabel.text = Localization.GetLocaText("storymap.chapter.unlock.next");
                
                // Setup runs again after unlocks and timer completion, so the pair of infinite
                // tweens already running is killed before a new pair starts.
                AnimateCircle(false);
                AnimateCircle(true);
            }
            else if (unlock.Timer != null)
            {
                // A timer still counting down gets no text here; the first tick from
                // AddTimeListeners fills it in.
                if (unlock.Timer.IsDone)
                {
                    timerLabel.text = Localization.GetLocaText("storymap.chapter.unlock.buy");
                }
                else
                {
                    AddTimeListeners();
                }
            }
            else
            {
                timerLabel.text = Localization.GetLocaText("storymap.chapter.unlock.start.timer");
            }
        }

        private void AnimateCircle(bool animate)
        {
            if (animate)
            {
                // Both tweens loop forever, fading the circle to transparent white and growing it
                // to twice its size over focusAnimationTime.
                circleAlphaTween =
                    growCircle.DOColor(new Color(1,1,1,0), focusAnimationTime).SetLoops(-1);

                circleGrowTween =
                    growCircle.transform.DOScale(Vector3.one * 2f, focusAnimationTime).SetLoops(-1);
            }
            else
            {
                circleAlphaTween.Kill();
                circleGrowTween.Kill();
            }
        }

        public void SetAccessibility(bool isAccessible)
        {
            // An inaccessible chapter is shown at quarter opacity with its timer text hidden.
            canvasGroup.alpha = isAccessible ? 1 : 0.25f;
            timerLabel.gameObject.SetActive(isAccessible);
        }

        private void TimerOnOnStateChanging(Zenlevel.HOG.Timer.Timer timer)
        {
            // Setup runs first, so a done timer switches the label to the buy text, and the
            // listeners are removed afterwards.
            if (!timer.IsDone) return;

            Setup(unlock, chapter, isAccessible);
            RemoveTimeListeners();
        }

        private void DispayTimer(TimeSpan span)
        {
            // Days are not shown: 1 day 2 h 3 min 4 s displays as "02 : 03 : 04".
            timerLabel.text = string.Format("{0:00} : {1:00} : {2:00}", span.Hours, span.Minutes, span.Seconds);
        }

        private void TimerOnOnTick(Zenlevel.HOG.Timer.Timer timer)
        {
            DispayTimer(timer.TimeRemaining);
        }

        /// <summary>
        /// Clicks on an inaccessible chapter do nothing.
        /// </summary>
        public void OnBlockerClick()
        {
            if (isAccessible)
            {
                if (ModelManager.Instance.Player.HasItem(unlock.Id))
                {
                    // chapter is 1-based here, so chapter 1 reads config entry 0.
                    Signals.Get<NavigateToChapterSignal>().Dispatch(ConfigManager.Instance.NarrativeConfig.ChaptersConfig.Chapters[chapter - 1].Chapter);
                }
                else if (unlock.HasTimeBlock)
                {
                    //Check if timer has started
                    if (unlock.Timer == null)
                    {
                        //Start Timer
                        HOGAudioManager.Instance.PlayEvent("event:/ui/ui_timer_start");
                        // Starting the timer is what makes unlock.Timer non-null for the following
                        // clicks.
                        TimerManager.Instance.StartTimer(unlock);

                        //Open locked time block
                        UIManager.Instance.OpenDialog("ChapterUnlockPopup",
                            new ChapterUnlockDialogProperties(unlock, chapter));
                    }
                    else if (unlock.Timer.IsDone)
                    {
                        //Remove Timer and buy
                        TimerManager.Instance.RemoveTimer(unlock.Id);
                        // The timer is removed before the purchase, and AnimateUnlock then runs
                        // Setup to show the owned state.
                        unlock.Purchase();

                        //Play animation for chapter unlock
                        AnimateUnlock();
                    }
                    else
                    {
                        // Show locked time block animation
                        UIManager.Instance.OpenDialog("ChapterUnlockPopup",
                            new ChapterUnlockDialogProperties(unlock, chapter));
                    }
                }
                else
                {
                    // Show locked time block animation
                    UIManager.Instance.OpenDialog("ChapterUnlockPopup", new ChapterUnlockDialogProperties(unlock, chapter));
                }
            }

        }

        /// <summary>
        /// The signal's unlock argument is not read, so every dispatch plays the animation and runs
        /// Setup for this component.
        /// </summary>
        private void OnChapterUnlocked(Unlock unlock)
        {
            AnimateUnlock();
        }

        private void AnimateUnlock()
        {
            HOGAudioManager.Instance.PlayEvent("event:/music/music_chapter_unlock");
            // DOTween shake of the scale: 1 s, strength 1, vibrato 10, randomness 90.
            transform.DOShakeScale(1f, 1f, 10, 90);
            Setup(unlock, chapter, isAccessible);
        }
    }
}

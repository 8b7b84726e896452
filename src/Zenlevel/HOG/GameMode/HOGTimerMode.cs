/*
 * Runs a competitive round against a countdown chosen by mastery level. StartGameMode replaces the
 * base game-time timer. Update fails the mode when the countdown reaches zero and sends one
 * warning when it drops below the warning threshold. The time bonus is scaled by the time left.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;
using DG.Tweening;

namespace Zenlevel.HOG.GameMode
{
    public class HOGTimerMode : HOGCompetitiveMode
    {
        private int masteryLevel;
        private float sessionTimeLimit;
        private bool warningSent;

        public HOGTimerMode(int level)
        {
            masteryLevel = level;
        }

        public override void StartGameMode()
        {
            // Update reads CurrentTime as time left, so this timer counts down from the limit for
            // the clamped mastery level.
            timer = new HOGTimer(hogModeConfig.TimeLimits[Mathf.Clamp(masteryLevel, 0, hogModeConfig.TimeLimits.Length - 1)], true);
            sessionTimeLimit = timer.TotalTime;
            timer.HOGTimerType = HOGTimerType.GameTime;
            warningSent = false;
            timer.Start();
        }

        public override void EndGameMode()
        {
            //The timer is not stopped here, so it can still be shown on the game over screen
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.TimerModeScreens;
        }

        public override void Update()
        {
            // The fail branch comes first, so a frame that reaches zero never also sends the
            // warning.
            if (timer != null && timer.Running && timer.CurrentTime() <= 0)
            {
                timer.Stop();
                Failed();
            }
            else if (timer != null && timer.Running && timer.CurrentTime() < hogModeConfig.SecondsLeftWarning && !warningSent)
            {
                warningSent = true;
                Signals.Get<HOGTimerModeWarning>().Dispatch();
            }
        }

        protected override void CalculateBonus()
        {
            var timeLeft = timer != null ? timer.CurrentTime() : 0;

            if (timeLeft <= 0)
                return;

            // For example, 30 left of a 120 limit evaluates the curve at 0.25; a round that ran
            // out adds nothing.
            var timeBonus = hogModeConfig.TimeScoreCurve.Evaluate(timeLeft / sessionTimeLimit);
            var totalBonus = timeBonus * hogModeConfig.MaxScoreBonus;

            Signals.Get<ScoreAddedSignal>().Dispatch((long)totalBonus, ScoreType.Time);
        }
    }

    public class HOGTimerModeWarning : ASignal { }
}

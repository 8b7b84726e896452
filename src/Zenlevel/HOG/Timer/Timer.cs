/*
 * Counts down a duration using millisecond timestamps passed in by the caller; it reads no clock
 * itself. Start fixes the duration and origin, and each Update recomputes passed and remaining
 * time, raising OnTick while the timer should update. Finish is called once remaining time drops
 * below zero. All state changes go through the State setter, which raises OnStateChanging on a
 * real change. Scheduled timers restart from the last update time when they finish, and other
 * types zero their timing fields. Dispose marks the timer Destroyed and detaches every handler.
 */
using System;

namespace Zenlevel.HOG.Timer
{
    public abstract class Timer
    {
        private TimerState state;

        public readonly int Id;
        public readonly bool SaveToPlayerProfile;
        public readonly TimerType Type;
        /// <summary>
        /// All four values are in milliseconds. lastUpdateTimeInMs is the timestamp of the latest
        /// Start or Update and becomes the new origin when a Scheduled timer restarts.
        /// </summary>
        protected long startTimeInMs;
        protected long passedTimeInMs;
        protected long remainingTimeInMs;
        protected long lastUpdateTimeInMs;
        public event Action<Timer> OnTick;
        public event Action<Timer> OnStateChanging;

        /// <summary>
        /// Being an int, the longest duration is int.MaxValue ms, about 24.8 days.
        /// </summary>
        public int DurationInMs { get; protected set; }

        /// <summary>
        /// Set to 1 by a normal start; Finish sets it to the number of whole durations elapsed.
        /// </summary>
        public int TimesExecuted { get; private set; }

        /// <summary>
        /// Value from 0.0 to 1.0
        /// </summary>
        public float CompletionPercent
        {
            // Example: 250 ms passed of 1000 gives 0.25; a zero duration returns 0 instead of
            // dividing.
            get { return DurationInMs == 0 ? 0f : (float)passedTimeInMs / DurationInMs; }
        }

        public bool PushNotify { get; set; }

        public TimeSpan TimePassed
        {
            get
            {
                return TimeSpan.FromMilliseconds(passedTimeInMs);
            }
        }

        public TimeSpan TimeRemaining
        {
            get
            {
                return TimeSpan.FromMilliseconds(remainingTimeInMs);
            }
        }

        public bool IsDone
        {
            get
            {
                return state == TimerState.Finished;
            }
        }

        public bool ShouldUpdate
        {
            get
            {
                // Relies on the declaration order of TimerState: only states strictly between
                // Starting and Skipping tick or finish.
                return state > TimerState.Starting && state < TimerState.Skipping;
            }
        }

        public long StartTimeInMs
        {
            get { return startTimeInMs; }
        }

        public TimerState State
        {
            get { return state; }
            private set
            {
                // Assigning the current state is a no-op, so listeners are notified once per
                // actual change.
                if (state == value) return;
                state = value;
                if (OnStateChanging != null) OnStateChanging(this);
            }
        }

        protected Timer(int id, TimerType type, bool saveToPlayerProfile)
        {
            Id = id;
            Type = type;
            SaveToPlayerProfile = saveToPlayerProfile;
        }

        /// <summary>
        /// Reuses the stored duration and origin, so both must be set before a subclass calls this.
        /// </summary>
        protected void Start(long currentTimeInMs)
        {
            Start(DurationInMs, startTimeInMs, currentTimeInMs);
        }

        /// <summary>
        /// Example: duration 1000, start 0, now 400 gives 400 passed and 600 remaining, then the
        /// timer runs.
        /// </summary>
        public void Start(int durationInMs, long startTimeInMs, long currentTimeInMs)
        {
            DurationInMs = durationInMs;
            this.startTimeInMs = startTimeInMs;
            passedTimeInMs = currentTimeInMs - startTimeInMs;
            remainingTimeInMs = DurationInMs - passedTimeInMs;
            this.lastUpdateTimeInMs = currentTimeInMs;

            if (remainingTimeInMs < 0)
            {
                // If the timer already expired, we manually call finish, but ensure correct TimesExecuted.
                Finish();
                return;
            }

            // Starting is set before Running, so listeners receive two notifications in order.
            TimesExecuted = 1;
            State = TimerState.Starting;
            State = TimerState.Running;
        }

        /// <summary>
        /// Finish uses the time passed as of the last Start or Update: skipping at 400 of 1000 ms
        /// sets TimesExecuted to 0.
        /// </summary>
        public void Skip()
        {
            State = TimerState.Skipping;
            Finish();
        }

        public void Dispose()
        {
            // Destroyed is set before the handlers are detached, so state listeners still receive
            // this last notification.
            State = TimerState.Destroyed;
            startTimeInMs = 0;
            passedTimeInMs = 0;
            lastUpdateTimeInMs = 0;
            DurationInMs = 0;

            if (OnTick != null)
            {
                // GetInvocationList returns an array copy, so removing handlers while looping over
                // it is allowed.
                foreach (var tickAction in OnTick.GetInvocationList())
                {
                    if (tickAction != null)
                        OnTick -= tickAction as Action<Timer>;
                }
            }

            if (OnStateChanging != null)
            {
                foreach (var stateAction in OnStateChanging.GetInvocationList())
                {
                    if (stateAction != null)
                        OnStateChanging -= stateAction as Action<Timer>;
                }
            }
        }

        /// <summary>
        /// Only the state changes; timing fields keep their values.
        /// </summary>
        public void Stop()
        {
            State = TimerState.Stopped;
        }

        private void Finish()
        {
            // Example: 2500 ms passed with a 1000 ms duration gives 2.
            TimesExecuted = (int)(passedTimeInMs / DurationInMs);
            State = TimerState.Finished;
            // Listeners see Finished and the computed TimesExecuted before a Scheduled timer
            // restarts. The restart, Start(1000, 2500, 2500) in the example, resets it to 1 with
            // 1000 ms remaining.
            if (Type == TimerType.Scheduled)
            {
                Start(DurationInMs, lastUpdateTimeInMs, lastUpdateTimeInMs);
                return;
            }
            startTimeInMs = 0;
            passedTimeInMs = 0;
            lastUpdateTimeInMs = 0;
        }

        public void Update(long currentTimeInMs)
        {
            // Time fields are refreshed before the guard, so TimeRemaining stays current even when
            // the timer doesn't tick.
            passedTimeInMs = currentTimeInMs - startTimeInMs;
            remainingTimeInMs = DurationInMs - passedTimeInMs;
            lastUpdateTimeInMs = currentTimeInMs;
            if (DurationInMs < 0 || !ShouldUpdate) return;
            // Strictly below zero: an update with exactly 0 remaining ticks instead of finishing.
            if (remainingTimeInMs < 0)
            {
                Finish();
            }
            else if (OnTick != null)
            {
                OnTick(this);
            }
        }

        public override string ToString()
        {
            // Duration is shown in whole seconds by integer division, so 1500 ms prints as 1; a
            // zero start prints "none".
            return string.Format(
                "ID : {0}; Start: {1}, Duration:{2}s, State:{3} (rem:{4}s)",
                Id, startTimeInMs > 0 ? Utils.GetTimeVerboseDate(startTimeInMs) : "none",
                DurationInMs / 1000 , state, TimeRemaining.TotalSeconds
            );
        }
    }
}

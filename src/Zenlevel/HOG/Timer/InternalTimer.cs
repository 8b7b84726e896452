/*
 * Timer subclass that TimerManager creates and registers; its longer constructor restores a saved
 * duration and start time, and Restart starts it again from the given current time.
 */
using UnityEngine;

namespace Zenlevel.HOG.Timer
{
    internal class InternalTimer : Timer
    {
        public InternalTimer(int uid, TimerType type, bool saveToPlayerProfile) : base(uid,type, saveToPlayerProfile) { }

        public InternalTimer(int uid, TimerType type, bool saveToPlayerProfile, int durationInMs, long startTime) : base(uid, type, saveToPlayerProfile)
        {
            DurationInMs = durationInMs;
            startTimeInMs = startTime;
        }

        public void Restart(long currentTimeMs)
        {
            Start(currentTimeMs);
        }
    }
}

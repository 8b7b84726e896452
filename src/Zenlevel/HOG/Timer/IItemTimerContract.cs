/*
 * Timer states and types, plus contracts for timed extensions and for items carrying a timer
 * duration, type, and save and push flags.
 */
using Zenlevel.HOG.Inventory;

namespace Zenlevel.HOG.Timer
{
    public enum TimerState
    {
        None = 0,
        Starting = 1,
        Running = 2,
        Skipping = 3,
        /// <summary>
        /// Value 4 is skipped: Finished is 5 after Skipping 3.
        /// </summary>
        Finished = 5,
        Stopped = 6,
        Destroyed = 7
    }
    
    public enum TimerType 
    {
        None,
        Default,
        Scheduled,
        Incremental,
        ChapterUnlockBlocker
    }

    public interface ITimedExtension
    {
        void Initialize();
    }

    public interface ITimedItem : IItem
    {
        int TimerDurationInSec { get; }
        TimerType TimerType { get; }

        bool TimerSaveToProfile { get; }
        bool TimerPushNotify { get; }
    }
}

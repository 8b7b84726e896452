/*
 * Cheat-menu button that restarts the chapter unlock blocker timer from the current time, with
 * 10000 as its first argument.
 */
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Timer;

namespace Zenlevel.HOG.CheatMenu
{
    public class TimerReset : CheatMenu.Item
    {
        [CheatMenu.Button("Reset Timer Unlock")]
        public void Reset()
        {
            TimerManager.Instance.GetTimer((int)TimerType.ChapterUnlockBlocker).Start(10000, TimerManager.Instance.CurrentTimeInMs, TimerManager.Instance.CurrentTimeInMs);
        }
    }

}

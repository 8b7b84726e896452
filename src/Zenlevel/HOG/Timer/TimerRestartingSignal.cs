/*
 * Dispatched when a scheduled timer that is already done starts again.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class TimerRestartingSignal : ASignal<Timer> { }
}

/*
 * Dispatched with the timer when it enters the Stopped state.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class TimerStoppedSignal : ASignal<Timer> { }
}

/*
 * Dispatched with the timer and its type on a fresh start.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class TimerStartingSignal : ASignal<Timer, TimerType> { }
}

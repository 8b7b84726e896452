/*
 * Dispatched with the timer when it enters the Skipping state.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class TimerSkippingSignal : ASignal<Timer> { }
}

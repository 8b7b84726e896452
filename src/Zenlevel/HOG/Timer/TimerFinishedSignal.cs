/*
 * Signal dispatched by TimerManager with a timer entering the Finished state.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Timer
{
    public class TimerFinishedSignal : ASignal<Timer> { }
}

/*
 * A signal carrying a funnel step number and a step name.
 */
using Zenlevel.HOG.Messaging;

namespace Net.Zenlevel {
    public class FunnelEventSignal : ASignal<int, string> { }
}

/*
 * Signal whose dispatch carries a single string; it declares no members itself.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class InspectablesHotSpotAnimationEnded : ASignal<string>
    { }
}

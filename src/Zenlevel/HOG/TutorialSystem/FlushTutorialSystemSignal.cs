/*
 * Signal carrying one bool; TutorialManager flushes on it and reinitializes when the bool is true.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.TutorialSystem
{
    public class FlushTutorialSystemSignal : ASignal<bool>
    {

    }
}

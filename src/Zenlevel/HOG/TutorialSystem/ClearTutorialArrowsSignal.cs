/*
 * Payload-free ASignal subclass; its type alone keys the message in Signals.Get.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.TutorialSystem
{
    public class ClearTutorialArrowsSignal : ASignal
    {
    }
}

/*
 * Payload-free ASignal subclass that declares no members of its own.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class ClearTutorialDynamicElementsSignal : ASignal
    {
    }
}

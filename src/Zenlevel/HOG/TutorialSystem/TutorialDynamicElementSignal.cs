/*
 * Signal type carrying a DynamicUIElementVO payload, with no members of its own.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialDynamicElementSignal : ASignal<DynamicUIElementVO>
    {

    }
}

/*
 * Signal type carrying an ObjectHighlightVO payload, adding no members of its own.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialArrowSignal : ASignal<ObjectHighlightVO>
    {

    }
}

/*
 * Signal type whose payload is an ObjectHighlightVO; it declares nothing beyond its base.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialBlockerSignal : ASignal<ObjectHighlightVO>
    {

    }
}

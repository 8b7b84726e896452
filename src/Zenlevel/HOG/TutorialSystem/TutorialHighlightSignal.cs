/*
 * Another signal type with an ObjectHighlightVO payload, distinct from the others only by type.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialHighlightSignal : ASignal<ObjectHighlightVO>
    {

    }
}

/*
 * Signal type carrying a CalloutVO payload; it declares no members itself.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;

namespace Zenlevel.HOG.TutorialSystem
{
    public class TutorialCalloutSignal : ASignal<CalloutVO>
    {

    }
}

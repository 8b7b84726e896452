using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class ObjectTappedSignal : ASignal<HiddenObject, bool> // hiddenObject, show shining object animation
    {

    }
}

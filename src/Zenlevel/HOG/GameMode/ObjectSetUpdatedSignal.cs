using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class ObjectSetUpdatedSignal : ASignal<HiddenObject, HiddenObject> // new HiddenObject, old HiddenObject
    { }
}

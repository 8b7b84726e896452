using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    // make camera look at the given normalized coordinates
    public class SetCameraXYSignal : ASignal<float, float> { }
}

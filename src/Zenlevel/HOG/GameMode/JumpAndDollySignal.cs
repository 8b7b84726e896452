using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    // Sets position of scene with an animation effect.
    public class JumpAndDollySignal : ASignal<CamController.JumpAndDollyParams, float>
    {
    }
}

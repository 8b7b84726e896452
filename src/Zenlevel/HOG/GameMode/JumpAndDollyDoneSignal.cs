using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    // Dispatched once camera is done with its jump and dolly.
    public class JumpAndDollyDoneSignal : ASignal
    {
    }
}

using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.UI.Loading
{
    /// <summary>
    /// The int payload is the location id.
    /// </summary>
    public class LocationSetForSessionSignal : ASignal<int>
    {
        
    }

    public class GameReadyToBeginSignal : ASignal
    {
        
    }

    public class PlayerStartedGameSignal : ASignal
    {

    }

    public class RevealSplashLoadingSignal : ASignal
    {
        
    }
    public class RestorePlayerProfileSignal : ASignal
    {
        
    }
    
}

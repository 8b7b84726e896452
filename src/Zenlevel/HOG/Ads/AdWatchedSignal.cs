using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.Ads
{
    /// <summary>
    /// Sent after every attempt to show an ad, with how it ended.
    /// </summary>
    public class AdWatchedSignal : ASignal<AdDisplayStatus> { }
}

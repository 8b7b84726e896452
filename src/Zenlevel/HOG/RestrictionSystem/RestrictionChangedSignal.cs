using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.RestrictionSystem
{
    /// <summary>
    /// Contains information if the given feature is now restricted or unrestricted.
    /// </summary>
    public class RestrictionChangedSignal : ASignal<RestrictableFeature, bool>
    {
    }
}

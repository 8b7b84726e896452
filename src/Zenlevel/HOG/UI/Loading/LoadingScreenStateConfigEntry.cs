using System;

namespace Zenlevel.HOG.UI.Loading {

    /// <summary>
    /// Serializable so the state-based config lists can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class LoadingScreenStateConfigEntry : AStateBasedConfigEntry<LoadingScreenState>
    {
    }
}

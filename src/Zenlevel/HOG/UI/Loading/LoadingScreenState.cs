namespace Zenlevel.HOG.UI.Loading
{
    /// <summary>
    /// No explicit values. None is 0 and the rest count up to 8.
    /// </summary>
    public enum LoadingScreenState
    {
        None,
        FirstLoading,
        FirstTime,
        CanAutoPlay,
        LatestBeatLocked,
        InGameLoading,
        InGameLoadingFinished,
        WelcomeBack,
        FirstPlayLoading
    }
}

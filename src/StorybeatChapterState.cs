/// <summary>
/// Chapter display states; TimerBlocker and ComingSoon are pinned to 5 and 6.
/// </summary>
public enum StorybeatChapterState
{
    None,
    Play,
    NotDownloaded,
    TimerBlocker = 5,
    ComingSoon = 6
}

/// <summary>
/// Story beat play states, from playable to blocked by purchase, trust or timer.
/// </summary>
public enum StorybeatState
{
    None,
    Play,
    Replay,
    PurchaseBlocker,
    TrustBlocker,
    TimerBlocker
}

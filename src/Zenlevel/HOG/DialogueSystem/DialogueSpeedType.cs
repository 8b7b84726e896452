/*
 * Speed steps centred on Default at zero, slower below and faster above.
 */
namespace Zenlevel.HOG.DialogueSystem
{
    public enum DialogueSpeedType
    {
        Slowest = -2,
        Slow = -1,
        Default = 0,
        Fast = 1,
        Instant = 2,
        Constant = 3
    }
}

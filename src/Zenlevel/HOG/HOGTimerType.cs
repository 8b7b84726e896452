/*
 * Timer kinds for game time and memory-mode cooldown and fade.
 */
namespace Zenlevel.HOG
{
    public enum HOGTimerType
    {
        None = 0,
        GameTime,
        MemoryModeCooldown,
        MemoryModeFadeTime
    }
}

/*
 * Adds a cheat menu button that unmutes every FMOD event by calling RuntimeManager.MuteAllEvents
 * with false.
 */
using Zenlevel.HOG.CheatMenu;
using FMODUnity;

namespace Zenlevel.HOG.Audio
{
    class HOGBootstrapCheat : CheatMenu.CheatMenu.Item
    {

        [CheatMenu.CheatMenu.Button("UN MUTE Sounds")]
        public void UnmuteSounds()
        {
            RuntimeManager.MuteAllEvents(false);
        }
    }
}

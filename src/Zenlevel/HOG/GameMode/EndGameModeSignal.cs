/*
 * Signal whose dispatch carries a GameModeType; it declares no members itself.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.GameMode;

namespace Zenlevel.HOG.GameMode
{
    public class EndGameModeSignal : ASignal<GameModeType>//(mode)
    { }
}

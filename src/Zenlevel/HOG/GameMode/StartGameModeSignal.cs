/*
 * Signal carrying a GameModeType and its IGameModeStartupData, with no members of its own.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class StartGameModeSignal : ASignal<GameModeType, IGameModeStartupData> // gamemode
    { }
}

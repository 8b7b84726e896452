using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    // game mode started
    public class GameModeStartedSignal : ASignal<GameModeType, IGameModeStartupData>
    { }
}

using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    // game mode ended
    public class GameModeEndedSignal : ASignal<GameModeType, GameModeEndedVO>
    { }
}

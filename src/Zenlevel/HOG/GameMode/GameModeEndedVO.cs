/*
 * Immutable result of a session, dispatched with GameModeEndedSignal.
 */
namespace Zenlevel.HOG.GameMode
{
    public class GameModeEndedVO
    {
        public readonly bool Success;

        public GameModeEndedVO(bool success)
        {
            Success = success;
        }
    }
}

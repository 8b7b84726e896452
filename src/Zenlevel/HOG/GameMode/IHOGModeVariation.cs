/*
 * Contract for a game-mode variant: listener wiring, start and end, per-frame Update, UI config,
 * setup from mode data, and success or failure events.
 */
using Zenlevel.HOG.Inventory;

namespace Zenlevel.HOG.GameMode
{
    public interface IHOGModeVariation
    {
        event System.Action ModeSucceeded;
        event System.Action ModeFailed;

        void AddListeners();
        void RemoveListeners();

        void StartGameMode();
        void EndGameMode();

        void Update();

        GameModeUIConfig GameModeUiConfig();

        void Setup(HOGameModeData gameModeData);
    }
}

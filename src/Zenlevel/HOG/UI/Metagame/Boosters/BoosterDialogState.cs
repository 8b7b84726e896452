/*
 * Booster dialog stages for choosing a game mode or boosters.
 */
namespace Zenlevel.HOG.UI.Metagame.Boosters
{
    public enum BoosterDialogState
    {
        None = 0,
        GameModeSelection,
        BoosterSelection
    }
}

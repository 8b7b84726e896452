namespace Zenlevel.HOG.GameMode
{
    /// <summary>
    /// Marks the data a game mode is started with; each mode casts it to its own type.
    /// </summary>
    public interface IGameModeStartupData
    {
    }
}

/*
 * A competitive round that changes only its screen configuration, to the reverse-letters screens.
 */
namespace Zenlevel.HOG.GameMode
{
    public class HOGReverseLettersMode : HOGCompetitiveMode
    {
        public HOGReverseLettersMode()
        {
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.ReverseLettersUIConfig;
        }
    }
}

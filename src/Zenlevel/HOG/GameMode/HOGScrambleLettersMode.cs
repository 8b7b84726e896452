/*
 * A competitive round with the base rules that only swaps in the scrambled-letters screen
 * configuration.
 */
using Zenlevel.Loca;

namespace Zenlevel.HOG.GameMode
{
    public class HOGScrambleLettersMode : HOGCompetitiveMode
    {
        public HOGScrambleLettersMode()
        {
        }

        public override GameModeUIConfig GameModeUiConfig()
        {
            return hogModeConfig.ScrambleLettersUiConfig;
        }
    }
}

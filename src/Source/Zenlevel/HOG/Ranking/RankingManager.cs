/*
 * Declares an empty ranking manager class with only a parameterless constructor.
 */
namespace Source.Zenlevel.HOG.Ranking
{
    public class RankingManager
    {
        public RankingManager()
        {
        }
    }
}

/*
 * Maps each game mode to the item id of its ScoreContainer. The map is built once from the item
 * database when the object is constructed, and the indexer then answers lookups from that cache.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.Logging;
using System.Collections.Generic;

namespace Zenlevel.HOG.GameSession
{
    public class GameModeScoreItemConfiguration
    {
        private Dictionary<GameMode.GameModeType, int> itemIdByGameMode;

        public GameModeScoreItemConfiguration(ItemDatabase itemDatabase)
        {
            List<ScoreContainer> allContainers = itemDatabase.GetAllItemsOfType<ScoreContainer>(ItemType.ScoreContainer);
            CacheDictionary(allContainers);
        }

        public int this[GameModeType gameMode]
        {
            get
            {
                // An unregistered mode logs a warning and yields -1, so callers must treat -1 as
                // no item.
                int itemId = -1;

                if (!itemIdByGameMode.TryGetValue(gameMode, out itemId))
                {
                    HogLog.LogWarning(string.Format("There's no itemId registered for GameMode {0}!", gameMode.ToString()), Zenlevel.HOG.Logging.LogChannel.Gameplay);
                    itemId = -1;
                }

                return itemId;
            }
        }

        private void CacheDictionary(List<ScoreContainer> scoreContainers)
        {
            itemIdByGameMode = new Dictionary<GameModeType, int>();

            for (int i = 0; i < scoreContainers.Count; ++i)
            {
                // Dictionary.Add throws if two containers name the same game mode, which aborts
                // construction.
                itemIdByGameMode.Add(scoreContainers[i].GameMode, scoreContainers[i].Id);
            }
        }
    }
}

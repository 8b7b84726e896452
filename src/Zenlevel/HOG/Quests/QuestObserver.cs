/*
 * Places quest loot on hidden objects for one hidden-object session and reports when those objects
 * are found. StartSession builds a LootProbability for each quest loot obtainable at the location.
 * It then runs three picking turns, each putting at most one loot on a random hidden object and
 * dropping the picked entry, so a session holds at most three drops. Between StartSession and
 * CloseSession it listens to ObjectFoundSignal and dispatches LootFoundSignal for objects carrying
 * loot. CloseSession returns every assigned loot, found or not.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    public class QuestObserver
    {
        public Quest CurrentQuestData { get; private set; }

        public GameModeType GameModeType => GameMode.GameModeType.HiddenObject;

        /// <summary>
        /// When a later turn picks the same hidden object again, its earlier loot is overwritten.
        /// </summary>
        private readonly Dictionary<HiddenObject, Loot> drops = new Dictionary<HiddenObject, Loot>();

        public void StartSession(int locationId, List<HiddenObject> hiddenObjects, List<Quest> quests,
            Dictionary<Loot, float> overwrittenProbabilities)
        {
            List<LootProbability> lootProbabilities = new List<LootProbability>();
            for (int i = 0; i < quests.Count; i++)
            {
                Quest quest = quests[i];
                bool inLTQ = quest is LTQuest;
                List<KeyValuePair<Loot, int>> lootAmountPairs = quest.GetLootAmountPairsTbCollected();
                for (int j = 0; j < lootAmountPairs.Count; j++)
                {
                    KeyValuePair<Loot, int> lootAmountPair = lootAmountPairs[j];
                    // Loot not obtainable at this location is never offered in this session.
                    if (!lootAmountPair.Key.LocationsUId.Contains(locationId))
                    {
                        continue;
                    }

                    // -1 marks no override. A stored override of 0 or less also falls back to the
                    // normal rates, because only values above zero are enforced.
                    lootProbabilities.Add(new LootProbability(lootAmountPair.Key, lootAmountPair.Value, inLTQ,
                        overwrittenProbabilities.ContainsKey(lootAmountPair.Key)
                            ? overwrittenProbabilities[lootAmountPair.Key]
                            : -1));
                }
            }

            drops.Clear();
            // Weights are recomputed each turn from the entries still remaining. When nothing is
            // picked, that turn places no loot.
            for (int turn = 0; turn < 3; turn++)
            {
                List<float> turnProbabilities = new List<float>();
                for (int j = 0; j < lootProbabilities.Count; j++)
                {
                    float turnProb = lootProbabilities[j].GetTurnProbability(turn);
                    HogLog.Log($"TURN {turn} - Loot {lootProbabilities[j].Loot} -> Probability: {turnProb}");
                    turnProbabilities.Add(turnProb);
                }

                LootProbability pickedLootProb = lootProbabilities.PickRandom(turnProbabilities);
                if (pickedLootProb != null)
                {
                    HiddenObject pickedHOObject = hiddenObjects.PickRandom();
                    Loot loot = pickedLootProb.UseItemInRound();
                    HogLog.Log($"Quest Loot item {loot.name} assigned to HOG item {pickedHOObject.name}",
                        HogLog.Filter.Quest);
                    drops[pickedHOObject] = loot;
                    // Removing the entry lets each quest-loot pair drop at most once per session,
                    // whatever its amount.
                    lootProbabilities.Remove(pickedLootProb);
                }
            }

            // Must be paired with CloseSession, which removes this listener and empties drops.
            Signals.Get<ObjectFoundSignal>().AddListener(OnObjectFound);
        }

        public List<Loot> CloseSession()
        {
            List<Loot> result = new List<Loot>();
            foreach (KeyValuePair<HiddenObject, Loot> itemFound in drops)
            {
                result.Add(itemFound.Value);
            }

            Signals.Get<ObjectFoundSignal>().RemoveListener(OnObjectFound);
            drops.Clear();
            return result;
        }

        private void OnObjectFound(HiddenObject hiddenObj)
        {
            Loot loot;
            if (drops.TryGetValue(hiddenObj, out loot))
            {
                Signals.Get<LootFoundSignal>().Dispatch(hiddenObj, loot);
            }
        }
    }

    /// <summary>
    /// Per-turn drop weight for one loot needed by one quest, with an optional fixed override.
    /// </summary>
    public class LootProbability
    {
        private readonly Loot loot;
        private int turn;

        private int amount;
        private bool inLTQ;
        private float enforcedProb = -1;

        public LootProbability(Loot loot, int amount, bool inLTQ, float enforcedProbability = -1)
        {
            this.loot = loot;
            this.amount = amount;
            this.inLTQ = inLTQ;
            enforcedProb = enforcedProbability;
        }

        public Loot Loot
        {
            get { return loot; }
        }

        /// <summary>
        /// Returns the loot and lowers the remaining amount by one.
        /// </summary>
        public Loot UseItemInRound()
        {
            amount--;
            return loot;
        }

        /// <summary>
        /// An override above zero wins even when amount is 0. Otherwise turns past 3 or an amount
        /// of 0 give 0, LTQuest loot uses its own DropRate for the turn, and other loot uses the
        /// default config table. For example, a non-LTQ entry with amount 2 on turn 1 returns
        /// DefaultLootProbabilities[1].
        /// </summary>
        public float GetTurnProbability(int turnIdx)
        {
            if (enforcedProb > 0)
                return enforcedProb;
            if (turnIdx > 3 || amount == 0)
            {
                return 0;
            }

            if (inLTQ)
            {
                return loot.DropRate[turnIdx];
            }

            return ConfigManager.Instance.QuestsConfig.DefaultLootProbabilities[turnIdx];
        }
    }
}

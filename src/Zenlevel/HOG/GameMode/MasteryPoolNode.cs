/*
 * Composite mastery node that merges the results of its child nodes. Populate and Clear forward to
 * every child in list order, while GetHiddenObjects gathers each child's selection, removes
 * duplicates, shuffles the result and trims it to pick.
 */
using Zenlevel.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "MasteryPoolNode", menuName = "Configuration/Mastery/MasteryPoolNode")]
    public class MasteryPoolNode : ASceneMasteryConfig
    {
        [SerializeField]
        private List<ASceneMasteryConfig> pools;

        public List<ASceneMasteryConfig> Pools
        {
            get { return pools; }
        }

        /// <summary>
        /// Example: children returning [A,B] and [B,C] merge into [A,B,C], which is shuffled and,
        /// with pick 2, trimmed from the end to two items. A pick of zero or less means no limit.
        /// Each Contains check is a linear scan.
        /// </summary>
        public override List<HiddenObject> GetHiddenObjects()
        {
            List<HiddenObject> shortList = new List<HiddenObject>();
            for (int i = 0; i < pools.Count; i++)
            {
                List<HiddenObject> list = pools[i].GetHiddenObjects();
                for (int j = 0; j < list.Count; j++)
                {
                    if(!shortList.Contains(list[j]))
                    {
                        shortList.Add(list[j]);
                    }
                }
            }

            Utils.Shuffle(shortList);

            while (shortList.Count > pick && pick > 0)
            {
                shortList.RemoveAt(shortList.Count - 1);
            }

            return shortList;
        }

        /// <summary>
        /// Fills each child from the same dictionary; nested pool nodes recurse down to their
        /// leaves.
        /// </summary>
        public override void Populate(Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer> poolsDictionary)
        {
            for (int i = 0; i < pools.Count; i++)
            {
                pools[i].Populate(poolsDictionary);
            }
        }

        public override void Clear()
        {
            for (int i = 0; i < pools.Count; i++)
            {
                pools[i].Clear();
            }
        }
    }
}

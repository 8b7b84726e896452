/*
 * Leaf mastery node that draws a random selection of hidden objects from one pool of a given
 * difficulty. Populate must run first to fill the runtime pool from the pools dictionary,
 * GetHiddenObjects then shuffles that pool and takes up to the inherited pick count, and Clear
 * empties it again.
 */
using Zenlevel.Logging;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "MasteryHiddenObjectsNode", menuName = "Configuration/Mastery/MasteryHiddenObjectsNode")]
    public class MasteryHiddenObjectsNode : ASceneMasteryConfig
    {
        /// <summary>
        /// Key used to look up the pool container in the dictionary passed to Populate.
        /// </summary>
        [SerializeField]
        private HiddenObjectDifficulty difficulty;

        /// <summary>
        /// Index of the pool within the container; Populate clamps it and writes the clamped value
        /// back into this field.
        /// </summary>
        [SerializeField]
        private int poolIndex;

        /// <summary>
        /// Runtime pool filled by Populate; Unity does not serialize it because it is private and
        /// lacks SerializeField.
        /// </summary>
        private List<HiddenObject> hiddenObjectsPool = new List<HiddenObject>();

        public List<HiddenObject> HiddenObjectsPool
        {
            set { hiddenObjectsPool = value; }
        }

        /// <summary>
        /// Shuffles the pool in place and then adds entries until pick distinct objects are
        /// collected; the HashSet skips duplicates. A pool smaller than pick yields fewer objects,
        /// pick of zero or less yields none, and the order of the returned list is unspecified.
        /// </summary>
        public override List<HiddenObject> GetHiddenObjects()
        {
            HashSet<HiddenObject> shortList = new HashSet<HiddenObject>();
            Utils.Shuffle(hiddenObjectsPool);

            for (int i = 0; i < hiddenObjectsPool.Count && shortList.Count < pick; i++)
            {
                shortList.Add(hiddenObjectsPool[i]);
            }

            return new List<HiddenObject>(shortList);
        }

        public override void Populate(Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer> poolsDictionary)
        {
            HiddenObjectPoolContainer poolContainer;
            // When the difficulty is missing or its container is empty, the method warns and
            // returns before Clear, so the previous pool contents remain.
            if (!poolsDictionary.TryGetValue(difficulty, out poolContainer) || poolContainer.ObjectPools.Count == 0)
            {
                HogLog.LogWarning(string.Format("Did not found any pool for Difficulty '{0}'", difficulty), -1);
                return;
            }


            hiddenObjectsPool.Clear();

            // Example: index 4 with three pools logs a warning and uses pool 2, while a negative
            // index clamps to 0 without a warning.
            if (poolIndex >= poolContainer.ObjectPools.Count)
            {
                HogLog.LogWarning(string.Format("Pool index [{0}] for Difficulty '{1}', using pool index [{2}]", poolIndex, difficulty, poolContainer.ObjectPools.Count - 1), -1);
            }
            poolIndex = Mathf.Clamp(poolIndex, 0, poolContainer.ObjectPools.Count - 1);

            if (poolContainer.ObjectPools.Count > 0)
            {
                for (int i = 0; i < poolContainer.ObjectPools[poolIndex].Objects.Count; i++)
                {
                    HiddenObject pObject = poolContainer.ObjectPools[poolIndex].Objects[i];
                    // Null entries in the source pool are skipped, so they never reach the
                    // selection.
                    if (pObject != null)
                    {
                        hiddenObjectsPool.Add(pObject);
                    }
                }
            }
        }

        public override void Clear()
        {
            hiddenObjectsPool.Clear();
        }
    }
}

/*
 * Groups a scene's HiddenObject components into pools by difficulty and hands them to the current
 * mastery level's config, which picks the objects to request. HiddenObjectPoolConfig owns one
 * HiddenObjectPoolContainer per difficulty other than None, and each container holds an ordered
 * list of HiddenObjectPool, each of which is a list of objects. AutoFill rebuilds the containers
 * from the active children; OnValidate restores missing difficulties, strips empty pools and
 * removes duplicates; the move helpers shift an object into the neighbouring pool.
 * ContainersByDifficulty is built only when it is null, or replaced through its setter, so later
 * edits to the container list do not change it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.Logging;

namespace Zenlevel.HOG.GameMode
{
    [Serializable]
    public class HiddenObjectPool
    {
        [SerializeField]
        private List<HiddenObject> objects;
        [SerializeField]
        private HiddenObjectDifficulty difficulty;

        /// <summary>
        /// Starts with an empty object list, so Objects is never null after this constructor.
        /// </summary>
        public HiddenObjectPool(HiddenObjectDifficulty difficulty)
        {
            Difficulty = difficulty;
            Objects = new List<HiddenObject>();
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list show up in this pool.
        /// </summary>
        public HiddenObjectPool(HiddenObjectDifficulty difficulty, List<HiddenObject> objects)
        {
            Objects = objects;
            Difficulty = difficulty;
        }

        public List<HiddenObject> Objects
        {
            get { return objects; }
            set { objects = value; }
        }

        public HiddenObjectDifficulty Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        /// <summary>
        /// Rebuilds the list and keeps only the first of each equal object, in its original order;
        /// null entries are always kept. Example: [A, null, A, null] becomes [A, null, null].
        /// </summary>
        public void RemoveDuplicates()
        {
            List<HiddenObject> newHo = new List<HiddenObject>();
            for (int i = 0; i < objects.Count; ++i)
            {
                if (objects[i] == null || !newHo.Contains(objects[i]))
                {
                    newHo.Add(objects[i]);
                }
                else
                {
                    // objects[i] is not null here, because null entries always take the first
                    // branch.
                    HogLog.LogWarning("Removing duplicate object: " + objects[i].name, Zenlevel.HOG.Logging.LogChannel.Gameplay);
                }
            }
            objects = newHo;
        }
    }

    public class HiddenObjectPoolConfig : MonoBehaviour
    {
        [SerializeField]
        private List<HiddenObjectPoolContainer> objectPoolConfigs;

        public static Dictionary<HiddenObjectDifficulty, List<HiddenObject>> availableObjectsByDifficulty;
        /// <summary>
        /// Lookup from difficulty to container, filled by CacheDictionary on first read of
        /// ContainersByDifficulty.
        /// </summary>
        private Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer> containersByDifficulty;

        public List<HiddenObjectPoolContainer> ObjectPoolConfigs
        {
            get { return objectPoolConfigs; }
            set { objectPoolConfigs = value; }
        }

        public Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer> ContainersByDifficulty
        {
            get
            {
                if (containersByDifficulty == null)
                {
                    CacheDictionary();
                }
                return containersByDifficulty;
            }
            set { containersByDifficulty = value; }
        }

        /// <summary>
        /// Clearing the list first means VerifyAllDifficultiesExist creates one fresh, pool-less
        /// container per non-None difficulty, and each difficulty found in the scene then gets
        /// exactly one pool. Objects whose difficulty has no container, such as None, are dropped.
        /// </summary>
        public void AutoFill()
        {
            if (objectPoolConfigs != null)
            {
                objectPoolConfigs.Clear();
            }
            VerifyAllDifficultiesExist();
            // Passing false leaves out inactive children, so only objects active in the hierarchy
            // are pooled.
            HiddenObject[] objectsInCurrentScene = gameObject.GetComponentsInChildren<HiddenObject>(false);
            Dictionary<HiddenObjectDifficulty, List<HiddenObject>> objectsSorted = SortObjectsByDifficulty(objectsInCurrentScene);
            foreach (KeyValuePair<HiddenObjectDifficulty, List<HiddenObject>> hop in objectsSorted)
            {
                for (int i = 0; i < objectPoolConfigs.Count; ++i)
                {
                    if (objectPoolConfigs[i].Difficulty == hop.Key)
                    {
                        objectPoolConfigs[i].AddPool(hop.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if two containers share a difficulty, so the list must hold each
        /// difficulty at most once when this runs.
        /// </summary>
        private void CacheDictionary()
        {
            containersByDifficulty = new Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer>();
            for (int i = 0; i < objectPoolConfigs.Count; ++i)
            {
                containersByDifficulty.Add(objectPoolConfigs[i].Difficulty, objectPoolConfigs[i]);
            }
        }



        /// <summary>
        /// Buckets objects by ObjectDifficulty and keeps their input order within each bucket. Only
        /// difficulties that actually occur become keys; an empty array gives an empty dictionary.
        /// </summary>
        public static Dictionary<HiddenObjectDifficulty, List<HiddenObject>> SortObjectsByDifficulty(HiddenObject[] objects)
        {
            Dictionary<HiddenObjectDifficulty, List<HiddenObject>> pools = new Dictionary<HiddenObjectDifficulty, List<HiddenObject>>();
            for (int i = 0; i < objects.Length; ++i)
            {
                List<HiddenObject> tempL;

                if (!pools.TryGetValue(objects[i].ObjectDifficulty, out tempL))
                {
                    tempL = new List<HiddenObject>();
                    pools.Add(objects[i].ObjectDifficulty, tempL);
                }
                tempL.Add(objects[i]);
            }          
            return pools;
        }

        public void MoveObjectUp(HiddenObject ho)
        {
            TryMoveObjectInLists(ho, true);
        }

        public void MoveObjectDown(HiddenObject ho)
        {
            TryMoveObjectInLists(ho, false);
        }

        /// <summary>
        /// Makes sure every difficulty except None has a container. An empty or null list is
        /// rebuilt in enum order; otherwise only missing difficulties are appended after the
        /// existing containers, and containers already present, duplicates included, are left
        /// untouched.
        /// </summary>
        public void VerifyAllDifficultiesExist()
        {
            HiddenObjectDifficulty[] diffs = (HiddenObjectDifficulty[])Enum.GetValues(typeof(HiddenObjectDifficulty));
            HashSet<HiddenObjectDifficulty> diffHas = new HashSet<HiddenObjectDifficulty>(diffs);
            diffHas.Remove(HiddenObjectDifficulty.None);
            if (objectPoolConfigs == null || objectPoolConfigs.Count == 0)
            {
                objectPoolConfigs = new List<HiddenObjectPoolContainer>();
                for (int i = 0; i < diffs.Length; ++i)
                {
                    HiddenObjectDifficulty diff = diffs[i];
                    if (diff != HiddenObjectDifficulty.None)
                    {
                        objectPoolConfigs.Add(
                            new HiddenObjectPoolContainer(diff, null));
                    }
                }
            }
            else
            {
                for (int i = 0; i < objectPoolConfigs.Count; ++i)
                {
                    diffHas.Remove(objectPoolConfigs[i].Difficulty);
                }
                foreach (var diff in diffHas)
                {
                    objectPoolConfigs.Add(new HiddenObjectPoolContainer(diff, null));
                }
            }
        }



        /// <summary>
        /// Runs when the component's inspector values change. It first makes sure every difficulty
        /// has a container, then deletes pools with no entries and deduplicates the rest. Empty
        /// pools are gathered in a first pass and removed afterwards, so removal never shifts the
        /// indices of the loop that is still scanning.
        /// </summary>
        private void OnValidate()
        {
            VerifyAllDifficultiesExist();

            Dictionary<HiddenObjectPoolContainer, List<HiddenObjectPool>> hopRemove = new Dictionary<HiddenObjectPoolContainer, List<HiddenObjectPool>>();
            for (int i = 0; i < objectPoolConfigs.Count; ++i)
            {
                hopRemove.Add(objectPoolConfigs[i], new List<HiddenObjectPool>());
            }
            for (int i = 0; i < objectPoolConfigs.Count; ++i)
            {
                for (int j = 0; j < objectPoolConfigs[i].ObjectPools.Count; ++j)
                {
                    // A pool holding only null entries has Count above zero, so it is kept and
                    // deduplicated rather than removed.
                    if (objectPoolConfigs[i].ObjectPools[j].Objects.Count == 0)
                    {
                        hopRemove[objectPoolConfigs[i]].Add(objectPoolConfigs[i].ObjectPools[j]);
                    }
                    else
                    {
                        objectPoolConfigs[i].ObjectPools[j].RemoveDuplicates();
                    }
                }
            }
            foreach (KeyValuePair<HiddenObjectPoolContainer, List<HiddenObjectPool>> kvp in hopRemove)
            {
                for (int i = 0; i < kvp.Value.Count; ++i)
                {
                    kvp.Key.ObjectPools.Remove(kvp.Value[i]);
                }
            }
        }

        /// <summary>
        /// The new pool holds a single null slot, which gives it Count 1 so OnValidate does not
        /// remove it as empty.
        /// </summary>
        public void AddPoolToDifficulty(HiddenObjectDifficulty diff)
        {
            for (int i = 0; i < objectPoolConfigs.Count; ++i)
            {
                if (objectPoolConfigs[i].Difficulty == diff)
                {
                    objectPoolConfigs[i].ObjectPools.Add(new HiddenObjectPool(diff, new List<HiddenObject>() { null }));
                }
            }
        }



        /// <summary>
        /// Scans containers and pools in order for the first pool that holds ho; LastIndexOf is
        /// used only to test whether it is there. The object moves to the end of the previous pool
        /// (up) or the next pool (down) in the same container. If the source pool becomes empty, it
        /// is deleted. When the pool is already first (up) or last (down), nothing moves and the
        /// search goes on to later pools.
        /// </summary>
        private void TryMoveObjectInLists(HiddenObject ho, bool up)
        {
            for (int i = 0; i < objectPoolConfigs.Count; ++i)
            {
                for (int j = 0; j < objectPoolConfigs[i].ObjectPools.Count; ++j)
                {
                    int index = objectPoolConfigs[i].ObjectPools[j].Objects.LastIndexOf(ho);
                    if (index != -1)
                    {
                        List<HiddenObject> sourceList = null;
                        List<HiddenObject> destinationList = null;
                        HiddenObjectPool moveFromPool = null;
                        if (up)
                        {
                            if (j >= 1)
                            {
                                destinationList = objectPoolConfigs[i].ObjectPools[j - 1].Objects;
                                moveFromPool = objectPoolConfigs[i].ObjectPools[j];
                                sourceList = moveFromPool.Objects;
                            }
                        }
                        else
                        {
                            if (j < objectPoolConfigs[i].ObjectPools.Count - 1)
                            {
                                destinationList = objectPoolConfigs[i].ObjectPools[j + 1].Objects;
                                moveFromPool = objectPoolConfigs[i].ObjectPools[j];
                                sourceList = moveFromPool.Objects;
                            }
                        }
                        if (sourceList != null)
                        {
                            // List.Remove takes out only the first occurrence of ho in the source
                            // pool.
                            sourceList.Remove(ho);
                            destinationList.Add(ho);
                            if (sourceList.Count == 0)
                            {
                                // Pool j is removed here; the method returns right after, so the
                                // shifted pools are not walked again.
                                objectPoolConfigs[i].ObjectPools.Remove(moveFromPool);
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Clamps the level into the range of mastery configs, so with three configs, 7 becomes 2
        /// and -1 becomes 0, then lets that level's config pick objects from the cached containers.
        /// </summary>
        public List<HiddenObject> GenerateRequestedHiddenObjectsList(int masteryLevel)
        {
            masteryLevel = Mathf.Clamp(masteryLevel, 0, ASingleton<ConfigManager>.Instance.MasteryConfig.MasteryConfigs.Count - 1);

            ASceneMasteryConfig currentLevel = ASingleton<ConfigManager>.Instance.MasteryConfig.MasteryConfigs[masteryLevel];
            // The config comes from a shared singleton list, so clearing it first keeps the picks
            // of an earlier call out of this one.
            currentLevel.Clear();

            currentLevel.Populate(ContainersByDifficulty);

            return currentLevel.GetHiddenObjects();
        }

    }

    [Serializable]
    public class HiddenObjectPoolContainer
    {
        [SerializeField]
        private HiddenObjectDifficulty difficulty;
        [SerializeField]
        private List<HiddenObjectPool> objectPools;

        /// <summary>
        /// With no objects the container starts with no pools; otherwise it holds a single pool
        /// that wraps the given list.
        /// </summary>
        public HiddenObjectPoolContainer(HiddenObjectDifficulty difficulty, List<HiddenObject> objects = null)
        {
            Difficulty = difficulty;
            objectPools = new List<HiddenObjectPool>();
            if (objects != null)
            {
                HiddenObjectPool hop = new HiddenObjectPool(difficulty, objects);
                objectPools.Add(hop);
            }
        }

        public HiddenObjectDifficulty Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        public List<HiddenObjectPool> ObjectPools
        {
            get { return objectPools; }
            set { objectPools = value; }
        }

        /// <summary>
        /// A null argument becomes a new empty list. The pool always takes this container's
        /// difficulty.
        /// </summary>
        public void AddPool( List<HiddenObject> objects = null )
        {
            if (objects == null)
            {
                objects = new List<HiddenObject>();
            }
            objectPools.Add(new HiddenObjectPool(difficulty, objects));
        }
    }
}

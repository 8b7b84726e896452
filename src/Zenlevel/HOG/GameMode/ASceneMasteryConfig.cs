/*
 * Abstract asset base for scene mastery settings: it stores a serialized pick count, and
 * subclasses supply hidden objects, fill themselves from difficulty-keyed pool containers, and
 * clear themselves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public abstract class ASceneMasteryConfig : ScriptableObject
    {
        [SerializeField] protected int pick;

        public int Pick
        {
            get { return pick; } 
        }

        public abstract List<HiddenObject> GetHiddenObjects();
        public abstract void Populate(Dictionary<HiddenObjectDifficulty, HiddenObjectPoolContainer> poolsDictionary);
        public abstract void Clear();
    }
}

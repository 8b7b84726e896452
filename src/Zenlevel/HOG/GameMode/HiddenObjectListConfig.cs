/*
 * Holds an asset-backed list of hidden-object ids and resolves it against the HiddenObject
 * components of a scene. The id list is serialized, and a HashSet view of it is built on first
 * read and dropped whenever the list is replaced through HiddenObjectIds. Lookups keep the order
 * of the id list, skip ids with no matching object, never add the same object twice, and log a
 * warning when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "HiddenObjectList", menuName = "Configuration/Gameplay/HiddenObjectList")]
    public class HiddenObjectListConfig : ScriptableObject
    {
        [SerializeField]
        private List<string> hiddenObjectIds = new List<string>();
        private HashSet<string> hiddenObjSet;

        public List<string> HiddenObjectIds
        {
            get { return hiddenObjectIds; }
            set
            {
                // Dropping the cached set makes the next HiddenObjectIdSet read rebuild it from
                // the new list; only this setter clears it, AddId does not.
                hiddenObjSet = null;
                hiddenObjectIds = value;
            }
        }

        public HashSet<string> HiddenObjectIdSet
        {
            get
            {
                if (hiddenObjSet == null)
                {
                    hiddenObjSet = new HashSet<string>(HiddenObjectIds);
                }
                return hiddenObjSet;
            }
        }

        public List<HiddenObject> GetHiddenObjectsById(HiddenObject[] allHiddenObjects)
        {
            return GetHiddenObjectsById(new List<HiddenObject>(allHiddenObjects));
        }

        public List<HiddenObject> GetHiddenObjectsById(List<HiddenObject> allHiddenObjects)
        {
            var result = new List<HiddenObject>();
            for (int i = 0; i < hiddenObjectIds.Count; ++i)
            {
                // Find returns the first object whose Id equals the entry, or null. Example: ids
                // [a, b, a] with objects A and B yield [A, B], because the second a finds A
                // already in the result.
                HiddenObject findObj = allHiddenObjects.Find(e => e.Id == hiddenObjectIds[i]);
                if (findObj != null && !result.Contains(findObj))
                {
                    result.Add(findObj);
                }
            }
            if (result.Count == 0)
            {
                HogLog.LogWarning("No hidden objects in this list are in the scene!", LogChannel.Gameplay);
            }
            return result;
        }

        public void AddId(string hiddenObjectId)
        {
            // An id already present is ignored, so ids added through this method stay unique.
            if (!hiddenObjectIds.Contains(hiddenObjectId))
            {
                hiddenObjectIds.Add(hiddenObjectId);
            }
        }
    }
}

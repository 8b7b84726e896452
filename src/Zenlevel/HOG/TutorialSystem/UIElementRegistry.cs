/*
 * Maps string ids to GameObjects so callers can find UI objects by id and read their
 * RectTransforms. The first registration of an id wins, removal requires the same GameObject that
 * registered, and lookups of unknown ids return false instead of throwing.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenlevel.Logging;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.TutorialSystem
{
    using UI = UnityEngine.UI;
    public class UIElementRegistry
    {
        Dictionary<string, GameObject> objects;

        public UIElementRegistry()
        {
            objects = new Dictionary<string, GameObject>();
        }

        public bool IsElementRegistered(string elementId)
        {
            return objects.ContainsKey(elementId);
        }

        /// <summary>
        /// Returns false both for an unknown id and for an object whose transform is a plain
        /// Transform rather than a RectTransform.
        /// </summary>
        public bool TryGetRectTransform(string elementId, out RectTransform rectTransform)
        {
            rectTransform = null;
            GameObject go;

            if (objects.TryGetValue(elementId, out go))
            {
                rectTransform = go.transform as RectTransform;
            }

            return rectTransform != null;
        }

        /// <summary>
        /// Treats the registered object as a scroll view and returns its index-th content child;
        /// the object must carry a ScrollRect and index must lie within the content's child count,
        /// or the call throws.
        /// </summary>
        public bool TryGetListRectTransform(string elementId, int index, out RectTransform rectTransform)
        {
            rectTransform = null;
            GameObject go;

            if(objects.TryGetValue(elementId, out go))
            {
                UI.ScrollRect scrollView = go.GetComponent<UI.ScrollRect>();
                Transform child = scrollView.content.GetChild(index);
                rectTransform = child.transform as RectTransform;
            }

            return rectTransform != null;
        }

        public void RegisterElement(string elementId, GameObject go)
        {
            if (objects.ContainsKey(elementId))
            {
                HogLog.LogWarning(string.Format("Element with id {0} already registered! Skipping.", elementId), LogChannel.Tutorial);
            }
            else
            {
                objects.Add(elementId, go);
            }
        }

        /// <summary>
        /// Example: A registers id X, then B's RegisterElement for X is skipped; when B later
        /// unregisters X the owner check skips it too, leaving A's entry in place.
        /// </summary>
        public void UnregisterElement(string elementId, GameObject go)
        {
            if (!objects.ContainsKey(elementId))
            {
                HogLog.LogWarning(string.Format("Element with id {0} is not registered! Skipping.", elementId), LogChannel.Tutorial);
            }
            else if (objects[elementId] != go)
            {
                HogLog.LogWarning(string.Format("GO named {0} tried to unregister id {1}, but its registry is for GO {2}! Skipping.",
                    go.name, elementId, objects[elementId].name), LogChannel.Tutorial);
            }
            else
            {
                objects.Remove(elementId);
            }
        }

        public void Clear()
        {
            objects.Clear();
        }
    }
}

/*
 * Builds one toggle entry for each LogChannel value by cloning a template under a container. It
 * also offers bulk on and off methods that set the toggle of every entry. EnableAll and DisableAll
 * rely on the entry list that Awake builds.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.Logging;
using UnityEngine;

namespace Zenlevel.HOG.CheatMenu
{
    /// <summary>
    /// A Debug panel to enable or disable different log channels as defined in Logging.LogChannel on a per-Mono-Behaviour/Thread basis
    /// </summary>
    public class ChannelDebugPanelComponent : MonoBehaviour
    {
        public ConsoleLogChannelEntryComponent Template;
        public Transform Container;

        private List<ConsoleLogChannelEntryComponent> entries;

        void Awake()
        {
            entries = new List<ConsoleLogChannelEntryComponent>();
            var channels = (LogChannel[])Enum.GetValues(typeof(LogChannel));
            for (int i = 0, count = channels.Length; i < count; ++i)
            {
                var instance = Instantiate(Template);
                // Passing worldPositionStays as false lays the clone out in Container's local
                // space rather than keeping the template's world position.
                instance.transform.SetParent(Container, false);
                instance.Setup(channels[i]);
                // Clones copy the template's active state, so each one is explicitly activated
                // after Setup.
                instance.gameObject.SetActive(true);
                entries.Add(instance);
            }
        }

        public void EnableAll()
        {
            for (int i = 0, count = entries.Count; i < count; ++i)
            {
                entries[i].Toggle.isOn = true;
            }
        }

        public void DisableAll()
        {
            for (int i = 0, count = entries.Count; i < count; ++i)
            {
                entries[i].Toggle.isOn = false;
            }
        }
    }
}

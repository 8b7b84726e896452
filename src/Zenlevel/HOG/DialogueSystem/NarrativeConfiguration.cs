/*
 * Top-level narrative settings asset: it holds the chapter and character configs and a list of
 * speed entries. Speed lookups go through a dictionary that is built from the list on first use.
 * TryGetDialogueConfig fills all three out values, falling back to defaults and logging an error
 * when a type has no entry.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.UI;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem
{
    [CreateAssetMenu(fileName = "NarrativeConfig", menuName = "Configuration/Narrative/Narrative Settings")]
    public class NarrativeConfiguration : ScriptableObject
    {
        [SerializeField]
        private ChaptersConfig chaptersConfig;

        [SerializeField]
        private CharactersConfig charactersConfig;

        [SerializeField]
        private List<DialogueConfigEntry> dialogueSpeeds;

        /// <summary>
        /// Not serialized, so it starts null and is filled on first access through ConfigsByType.
        /// </summary>
        private Dictionary<DialogueSpeedType, DialogueConfigEntry> configsByType;

        public ChaptersConfig ChaptersConfig
        {
            get { return chaptersConfig; }
        }

        public CharactersConfig CharactersConfig
        {
            get { return charactersConfig; }
        }

        private Dictionary<DialogueSpeedType, DialogueConfigEntry> ConfigsByType
        {
            get
            {
                // Built only once; entries added to dialogueSpeeds after the first lookup are not
                // seen.
                if (configsByType == null)
                {
                    CacheSpeedDictionary();
                }

                return configsByType;
            }
        }

        private void CacheSpeedDictionary()
        {
            configsByType = new Dictionary<DialogueSpeedType, DialogueConfigEntry>(dialogueSpeeds.Count);
            for (var i = 0; i < dialogueSpeeds.Count; i++)
            {
                // Dictionary.Add throws ArgumentException when two entries share a Type.
                configsByType.Add(dialogueSpeeds[i].Type, dialogueSpeeds[i]);
            }
        }

        /// <summary>
        /// Always assigns all three out values and returns nothing.
        /// </summary>
        public void TryGetDialogueConfig(DialogueSpeedType speed, out float startSpeed, out float endSpeed,
            out PennerEasingFunctions.Function easing)
        {
            DialogueConfigEntry config;
            if (!ConfigsByType.TryGetValue(speed, out config))
            {
                HogLog.LogError(string.Format("Dialogue Speed for type {0} not setup!", speed));
                // For a type with no entry, start and end speed both become 0.01 and the easing
                // becomes Linear.
                startSpeed = endSpeed = 0.01f;
                easing = PennerEasingFunctions.Function.Linear;
                return;
            }

            startSpeed = config.StartSpeed;
            endSpeed = config.EndSpeed;
            easing = config.Easing;
        }
    }
}

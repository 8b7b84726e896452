/*
 * Serializable reorderable-list entry pairing a RestrictableFeature with the
 * RestrictableFeatureConfig asset whose item rules apply to it, both exposed as get/set
 * properties.
 */
using System;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.RestrictionSystem
{
    [Serializable]
    public class FeatureRestrictionConfigEntry : AReorderableListEntry
    {
        [SerializeField] private RestrictableFeature feature;
        [SerializeField] private RestrictableFeatureConfig configFile;

        public RestrictableFeatureConfig ConfigFile
        {
            get { return configFile; }
            set { configFile = value; }
        }

        public RestrictableFeature Feature
        {
            get { return feature; }
            set { feature = value; }
        }
    }
}

/*
 * Serializable concrete list type of FeatureRestrictionConfigEntry items.
 */
using Zenlevel.HOG.Inventory.Items;
using System;

namespace Zenlevel.HOG.RestrictionSystem
{
    [Serializable]
    public class FeatureRestrictionConfigList : ReorderableList<FeatureRestrictionConfigEntry>
    {
    }
}

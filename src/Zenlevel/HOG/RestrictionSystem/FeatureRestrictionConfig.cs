/*
 * Asset, creatable from Unity's asset menu, holding the serialized list that pairs each
 * restrictable feature with its config asset.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.RestrictionSystem
{
    [CreateAssetMenu(fileName = "FeatureRestrictionConfig", menuName = "Configuration/Restriction/FeatureRestrictionConfig")]
    public class FeatureRestrictionConfig : ScriptableObject
    {
        [SerializeField] private FeatureRestrictionConfigList restrictions;

        public FeatureRestrictionConfigList Restrictions
        {
            get { return restrictions; }
            set { restrictions = value; }
        }
    }
}

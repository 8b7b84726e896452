using System.Collections.Generic;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.Logging;

namespace Zenlevel.HOG.RestrictionSystem
{
    /// <summary>
    /// Combines key-based restrictions with configured conditions for each feature.
    /// </summary>
    public class RestrictionManager : ASingleton<RestrictionManager>, IHOGInitializable
    {
        private Dictionary<RestrictableFeature, RestrictionVO> restrictedFeatures = new Dictionary<RestrictableFeature, RestrictionVO>();

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            // Recreated, so keys added before initialization are discarded.
            restrictedFeatures = new Dictionary<RestrictableFeature, RestrictionVO>();

            FeatureRestrictionConfigList restrictions = ASingleton<ConfigManager>.Instance.FeatureRestrictionConfig.Restrictions;

            for (int i = 0; i < restrictions.Count; i++)
            {
                // Add throws if the config lists the same feature twice.
                restrictedFeatures.Add(restrictions[i].Feature, new RestrictionVO(restrictions[i].Feature, restrictions[i].ConfigFile));
            }

            IsInitialized = true;
        }

        public void Flush()
        {
            IsInitialized = false;

            restrictedFeatures.Clear();
        }

        /// <summary>
        /// This method should be used whenever you want to restrict a feature.
        /// It will add a new restriction (separated by key) in the corresponding feature.
        /// The feature will automatically restrict itself if one restriction is got/still added.
        /// </summary>
        /// <param name="feature">Restrictable feature that should be restricted.</param>
        /// <param name="restrictionKey">Key that should be added in the corresponding feature.</param>
        public void RestrictFeature(RestrictableFeature feature, string restrictionKey)
        {
            if (!restrictedFeatures.ContainsKey(feature))
            {
                // A feature missing from the config gets an entry without conditions.
                restrictedFeatures.Add(feature, new RestrictionVO(feature));
            }

            restrictedFeatures[feature].Restrict(restrictionKey);

            // Dispatched on every call, even if the feature was already restricted.
            Signals.Get<RestrictionChangedSignal>().Dispatch(feature, true);
        }

        /// <summary>
        /// This method should be used whenever you want to unrestrict a feature.
        /// It will remove the restriction key from the given restricatble feature.
        /// In case the restricable feature is not restricted anymore, the repective
        /// signal will be dispatched.
        /// </summary>
        /// <param name="feature">Restrictable feature that should be unrestricted.</param>
        /// <param name="restrictionKey">Key that should be removed in the corresponding feature.</param>
        public void UnrestrictFeature(RestrictableFeature feature, string restrictionKey)
        {
            if (restrictedFeatures.ContainsKey(feature))
            {
                restrictedFeatures[feature].Unrestrict(restrictionKey);

                // Nothing is dispatched while another key or the configured conditions still
                // restrict the feature.
                if (!restrictedFeatures[feature].IsRestricted)
                {
                    Signals.Get<RestrictionChangedSignal>().Dispatch(feature, false);
                }
            }
            else
            {
                HogLog.LogWarning("Tried unrestricting a non-restricted feature!", LogChannel.Restrictions);
            }
        }

        /// <returns>True - if the feature is restricted; false - if feature is unrestricted.</returns>
        public bool IsFeatureRestricted(RestrictableFeature feature)
        {
            RestrictionVO vo;

            if (restrictedFeatures.TryGetValue(feature, out vo))
            {
                return vo.IsRestricted;
            }

            // Unknown features count as unrestricted.
            return false;
        }
    }
}

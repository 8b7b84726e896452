using System.Collections.Generic;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Ads
{
    /// <summary>
    /// Balancing asset for rewarded ads: the shared ad token with its cap and refill timer, the
    /// seconds one ad takes off a timer, and the token each feature spends.
    /// </summary>
    [CreateAssetMenu(fileName = "AdConfig", menuName = "Balancing/Ads")]
    public class AdConfig : ScriptableObject
    {
        #region Inspector Fields
        [SerializeField]
        [ForeignKey(typeof(AdToken))]
        private int adTokenItem = -1;
        [SerializeField]
        [ForeignKey(typeof(TimedItemPack))]
        private int adTokenTimerItem = -1;
        [SerializeField]
        private int adTokenCap;
        [SerializeField]
        private int timerDiscountInSec;
        [SerializeField]
        private List<AdRestrictionConfigEntry> restrictions = new List<AdRestrictionConfigEntry>();
        #endregion

        #region Properties
        public int AdTokenItem => adTokenItem;
        public int AdTokenTimerItem => adTokenTimerItem;
        public int AdTokenCap => adTokenCap;
        public int TimerDiscountInSec => timerDiscountInSec;
        #endregion

        #region Interface
        /// <summary>
        /// The first entry for the feature wins; a feature without one shows no ads.
        /// </summary>
        public bool TryGetConfigByFeature(AdFeature feature, out AdRestrictionConfigEntry configEntry)
        {
            for (var i = 0; i < restrictions.Count; i++)
            {
                if (restrictions[i].Feature == feature)
                {
                    configEntry = restrictions[i];
                    return true;
                }
            }
            configEntry = null;
            return false;
        }
        #endregion
    }
}

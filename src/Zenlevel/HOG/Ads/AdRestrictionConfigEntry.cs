using System;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Ads
{
    /// <summary>
    /// The ad token a feature spends: one for players who have paid, one for those who have not.
    /// </summary>
    [Serializable]
    public class AdRestrictionConfigEntry
    {
        #region Inspector Fields
        [SerializeField]
        private AdFeature feature;
        [SerializeField]
        [ForeignKey(typeof(AdToken))]
        private int nonPayingUserItem = -1;
        [SerializeField]
        [ForeignKey(typeof(AdToken))]
        private int payingUserItem = -1;
        #endregion

        #region Properties
        public AdFeature Feature => feature;
        public int NonPayingUserItemId => nonPayingUserItem;
        public int PayingUserItemId => payingUserItem;
        #endregion
    }
}

/*
 * Holds energy balancing values and computes a location's energy cost from the base cost and any
 * per-location discount. Discount configurations are indexed by location id in a dictionary built
 * on the first lookup. The best discount the player qualifies for then scales the base cost.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.EnergySystem {
    [CreateAssetMenu(fileName = "EnergyConfig", menuName = "Balancing/Energy")]
    public class EnergyConfiguration : ScriptableObject {
        #region Inspector Fields
        [SerializeField]
        private int baseEnergyCost = 10;
        [SerializeField]
        private int timedEnergyCap = 200;
        [SerializeField]
        private List<EnergyDiscountConfiguration> discounts;
        #endregion

        #region Private members
        /// <summary>
        /// Built lazily by the property below and never rebuilt, so later changes to discounts are
        /// not seen.
        /// </summary>
        private Dictionary<int, EnergyDiscountConfiguration> _energyDiscountByLocationId = null;
        #endregion

        #region Properties
        public int BaseEnergyCost => baseEnergyCost;
        public int TimedEnergyCap => timedEnergyCap;
        public List<EnergyDiscountConfiguration> Discounts => discounts;
        private Dictionary<int, EnergyDiscountConfiguration> energyDiscountByLocationId
        {
            get
            {
                if (_energyDiscountByLocationId == null) CacheDictionary();
                return _energyDiscountByLocationId;
            }
        }
        #endregion

        #region Interface
        /// <summary>
        /// Example: a base cost of 10 and a best multiplier of 0.75 give CeilToInt(7.5) = 8. A
        /// location with no discount configuration, or with no qualifying entry, pays the base
        /// cost.
        /// </summary>
        public int GetLocationEnergyCost(int locationId) {
            var cost = baseEnergyCost;
            EnergyDiscountConfiguration discountConfiguration;
            EnergyDiscountEntry energyDiscountEntry;
            if (energyDiscountByLocationId.TryGetValue(locationId, out discountConfiguration) && discountConfiguration.HasDiscount(out energyDiscountEntry))
                cost = Mathf.CeilToInt(energyDiscountEntry.Multiplier * cost);
            return cost;
        }
        #endregion

        #region Private methods
        private void CacheDictionary() {
            _energyDiscountByLocationId = new Dictionary<int, EnergyDiscountConfiguration>();
            for (var i = 0; i < discounts.Count; i++) {
                // Dictionary.Add throws if two configurations share a location id.
                _energyDiscountByLocationId.Add(discounts[i].Location, discounts[i]);
            }
        }
        #endregion
    }
}

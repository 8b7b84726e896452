/*
 * Lists the energy discounts for one location and picks the qualifying entry with the lowest
 * multiplier.
 */
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;

namespace Zenlevel.HOG.EnergySystem {
    [CreateAssetMenu(fileName = "EnergyDiscountConfig", menuName = "Balancing/Energy Discount")]
    public class EnergyDiscountConfiguration : ScriptableObject {

        #region Inspector Fields
        [SerializeField]
        [ForeignKey(typeof(Location))]
        private int location = -1;
        [SerializeField]
        private ReorderableListEnergyDiscount discounts;
        #endregion

        #region Properties
        public int Location => location;
        #endregion

        #region Interface
        public bool HasDiscount(out EnergyDiscountEntry bestDiscount) {
            bestDiscount = null;
            // An entry qualifies when HasAmount confirms that the player's inventory holds its
            // item and quantity. For two qualifying entries at 0.8 and 0.5, the 0.5 entry wins; on
            // a tie, the earlier entry is kept.
            for (var i = 0; i < discounts.Count; i++)
                if (ModelManager.Instance.Player.HasAmount(discounts[i].ItemId, discounts[i].Quantity, PlayerInventoryType.Inventory))
                    if (bestDiscount == null || bestDiscount.Multiplier > discounts[i].Multiplier)
                        bestDiscount = discounts[i];
            return bestDiscount != null;
        }
        #endregion
    }
}

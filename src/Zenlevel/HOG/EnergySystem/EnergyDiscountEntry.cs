/*
 * One serialized discount rule: an item id, the quantity of that item required, and the multiplier
 * applied to the energy cost.
 */
using System;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.EnergySystem {
    [Serializable]
    public class EnergyDiscountEntry : AReorderableListEntry {
        #region Inspector Fields
        [SerializeField]
        [ForeignKey(typeof(Item))]
        int item = -1;
        [SerializeField]
        float multiplier = 1f;
        [SerializeField]
        private int quantity;
        #endregion

        #region Properties
        public int ItemId => item;
        public int Quantity => quantity;
        public float Multiplier => multiplier;
        #endregion
    }
}

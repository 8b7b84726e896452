/*
 * A concrete, non-generic list type for serialized energy discount entries.
 */
using System;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.EnergySystem {
    [Serializable]
    public class ReorderableListEnergyDiscount : ReorderableList<EnergyDiscountEntry> { }
}

/*
 * Provides energy cost lookups and payment on top of the energy configuration from ConfigManager.
 * Costs come from EnergyConfiguration, checks read the player's inventory, and payment debits the
 * energy currency item through a transaction.
 */
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;

namespace Zenlevel.HOG.EnergySystem {
    public class EnergyManager : ASingleton<EnergyManager> {
        #region Interface
        public EnergyConfiguration EnergyConfig => ConfigManager.Instance.EnergyConfig;

        /// <summary>
        /// Returns the transaction outcome; HasEnoughEnergy checks the same cost without spending
        /// anything.
        /// </summary>
        public bool PayLocationEnergyCost(int locationId) {
            int energyCost = GetLocationEnergyCost(locationId);
            var transaction = new Transaction();
            transaction.Debits.Add(new TransactionElement(EnergyItemId, energyCost));
            var success = TransactionManager.Instance.AttemptTransaction(transaction);

            return success;
        }

        public int GetLocationEnergyCost(int locationId) {
            return EnergyConfig.GetLocationEnergyCost(locationId);
        }

        public int GetMaxEnergyForTimer()
        {
            return EnergyConfig.TimedEnergyCap;
        }

        public bool HasEnoughEnergy(int locationId) {
            return ModelManager.Instance.Player.HasAmount(EnergyItemId, EnergyConfig.GetLocationEnergyCost(locationId), PlayerInventoryType.Inventory);
        }
        #endregion

        #region Energy item
        /// <summary>
        /// -1 marks the id as not yet resolved; it is looked up from the energy currency on first
        /// access, and again on each access for as long as the lookup returns -1.
        /// </summary>
        private int energyItemId = -1;
        public int EnergyItemId
        {
            get
            {
                if (energyItemId == -1)
                {
                    energyItemId = CurrencyType.Energy.GetItemId();
                }
                return energyItemId;
            }
        }
        #endregion
    }
}

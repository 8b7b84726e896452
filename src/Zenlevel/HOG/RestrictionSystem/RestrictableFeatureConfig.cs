/*
 * Asset that decides from the player's inventory whether a feature is restricted, using two
 * item-value lists: items whose possession restricts it and items it needs.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using UnityEngine;

namespace Zenlevel.HOG.RestrictionSystem
{
    [CreateAssetMenu(fileName = "RestrictableFeatureConfig", menuName = "Configuration/Restriction/RestrictableFeatureConfig")]
    public class RestrictableFeatureConfig : ScriptableObject
    {
        [SerializeField] private ReorderableListValue restrictedBy;
        [SerializeField] private ReorderableListValue needs;

        /// <summary>
        /// True as soon as the player has the amount of any restrictedBy item, or lacks the amount
        /// of any needs item; with both lists empty it is false. Example: needs holds item 7 with
        /// value 3, and HasAmount fails for the player, so the feature is restricted.
        /// </summary>
        public bool IsRestricted
        {
            get
            {
                for (int i = 0; i < restrictedBy.Count; i++)
                {
                    if (ASingleton<ModelManager>.Instance.Player.HasAmount(restrictedBy[i].Item, restrictedBy[i].Value, PlayerInventoryType.Inventory))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < needs.Count; i++)
                {
                    if (!ASingleton<ModelManager>.Instance.Player.HasAmount(needs[i].Item, needs[i].Value, PlayerInventoryType.Inventory))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}

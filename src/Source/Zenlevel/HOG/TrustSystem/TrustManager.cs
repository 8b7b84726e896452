/*
 * Grants trust-level rewards for characters. Initialize registers a TransactionManager callback
 * for every character that has trust levels, and add steps on such a character are checked against
 * its levels sorted by requirement. For each level reached whose reward pack the player does not
 * own, the pack item is overwritten to its level number and the pack's own transaction is
 * attempted, followed by a sound and an optional dialogue state machine. Afterwards the trust
 * amount is capped at the highest requirement.
 */
using System;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.StateMachine;
using Zenlevel.HOG.Transactions;
using Zenlevel.Logging;
using UnityEngine;

namespace Source.Zenlevel.HOG.TrustSystem
{
    public class TrustManager : ASingleton<TrustManager>, IHOGInitializable
    {
        /// <summary>
        /// Registers under the default Inventory type, which is also the key RemoveListener uses in
        /// OnDestroy; characters with an empty trust level list get no callback.
        /// </summary>
        public void Initialize()
        {
            var chars = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Character>(ItemType.Character);
            for (var i = 0; i < chars.Count; i++)
            {
                if (chars[i].TrustLevelList.Count > 0)
                {
                    TransactionManager.Instance.AddListener(chars[i].Id, OnSuccessfulCharacterTransaction);
                }
            }
        }

        /// <summary>
        /// Runs inside TransactionManager.Persist after the step has been executed, so
        /// CurrentTrustAmount already includes the added value. Transactions attempted here persist
        /// and notify their own listeners before the outer Persist continues.
        /// </summary>
        private void OnSuccessfulCharacterTransaction(int itemid, long value, TransactionStepType type)
        {
            Character character;

            // not found listener in TM for removion on destroy. may be impossible configurated character
            if (!ModelManager.Instance.ItemDatabase.TryGetItemById(itemid, out character))
                return;

            // Only add steps are handled; every other step type returns without granting or
            // capping.
            if (type != TransactionStepType.Add)
                return;

            var oldAmount = character.CurrentTrustAmount;
            var reverseTrustLevelList = character.TrustLevelList.Items;

            // Sorted ascending by requirement so that index i belongs to level i + 1. For example,
            // requirements 10, 25, 50 with an amount of 30 reach the first two entries.
            reverseTrustLevelList.Sort((e1, e2) => e1.TrustRequirement.CompareTo(e2.TrustRequirement));

            for (int i = 0; i < character.TrustLevelList.Items.Count; i++)
            {
                if (oldAmount >= reverseTrustLevelList[i].TrustRequirement)
                {
                    // Owning the reward marks the level as already granted, so it is skipped and
                    // repeated add steps do not grant it twice.
                    if (ModelManager.Instance.Player.HasItem(reverseTrustLevelList[i].Reward, PlayerInventoryType.Inventory))
                        continue;

                    var p = new Transaction();

                    ItemPack item;
                    if (ModelManager.Instance.ItemDatabase.TryGetItemById(reverseTrustLevelList[i].Reward, out item))
                    {
                        if(item.Consumable)
                        {
                            HogLog.LogWarning($"ItemPack [{item.ItemName}] should not be Consumable if is used as Trust Reward");
                        }

                        // The pack item is set to the one-based level number, for example 2 for
                        // the second-lowest requirement.
                        p.Overwrites.Add(new TransactionElement(item.Id, i + 1));
                        // The pack's own transaction runs only if this overwrite succeeds, and the
                        // sound and dialogue play only if both succeed.
                        if (TransactionManager.Instance.AttemptTransaction(p))
                        {
                            if (TransactionManager.Instance.AttemptTransaction(item.GetTransaction(1)))
                            {
                                HOGAudioManager.Instance.PlayEvent("event:/ui/ui_character_trust_level_up");
                                if (!string.IsNullOrEmpty(reverseTrustLevelList[i].RewardDialogueFSM))
                                {
                                    // The prefab is loaded by the dialogue path's file name
                                    // without extension; a null prefab, or one without a
                                    // StateMachineComponent, only logs a warning.
                                    AssetBundleManager.LoadAssetPrefab<GameObject>(System.IO.Path.GetFileNameWithoutExtension(reverseTrustLevelList[i].RewardDialogueFSM), (string name, GameObject stateMachinePrefab) =>
                                    {
                                        bool fsmStarted = false;
                                        
                                        if (stateMachinePrefab != null)
                                        {
                                            var machine = UnityEngine.Object.Instantiate(stateMachinePrefab).GetComponent<StateMachineComponent>();
                                            if (machine != null)
                                            {
                                                machine.Initialize();
                                                fsmStarted = true;
                                            }
                                        }

                                        if (!fsmStarted)
                                        {
                                            HogLog.LogWarning("[TrustManager] Could not instantiate trust level up FSM!", LogChannel.Gameplay);
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
            }
            // An amount above the highest requirement is overwritten down to it, so 60 becomes 50
            // for requirements 10, 25, 50; a character with no levels is set to 0.
            if (reverseTrustLevelList.Count > 0 &&
                oldAmount > reverseTrustLevelList[reverseTrustLevelList.Count - 1].TrustRequirement)
            {
                    var p = new Transaction();
                    p.Overwrites.Add(new TransactionElement(itemid, reverseTrustLevelList[reverseTrustLevelList.Count - 1].TrustRequirement));
                    TransactionManager.Instance.AttemptTransaction(p);
            }
            else if(reverseTrustLevelList.Count == 0)
            {
                var p = new Transaction();
                p.Overwrites.Add(new TransactionElement(itemid, 0));
                TransactionManager.Instance.AttemptTransaction(p);
            }
        }

        /// <summary>
        /// Skipped while quitting; otherwise removes the callbacks Initialize registered, using the
        /// same character filter.
        /// </summary>
        private void OnDestroy()
        {
            if (!isQuitting)
            {
                var chars = ModelManager.Instance.ItemDatabase.GetAllItemsOfType<Character>(ItemType.Character);
                for (var i = 0; i < chars.Count; i++)
                {
                    if (chars[i].TrustLevelList.Count > 0)
                    {
                        TransactionManager.Instance.RemoveListener(chars[i].Id, OnSuccessfulCharacterTransaction);
                    }
                }
            }
        }
    }
}

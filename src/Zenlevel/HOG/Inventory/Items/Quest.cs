/*
 * Defines the quest-related inventory items. Quest holds editor-set lists of unlock requirements,
 * required loot and rewards, and keeps its progress as bit flags in the player's inventory value
 * under its own id: AllStates reads that value, GetStateTransaction writes it, and HasStateActive
 * and the QuestUtils extensions test the flags. GetQuestTransaction turns the loot and rewards
 * into debits and credits, and GetLootAmountPairsTbCollected compares the loot list with the
 * player's inventory. LTQuest and Task are Quests that change only their Type, and Loot is the
 * collectible a quest requires.
 */
using System;
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Transactions;
using Zenlevel.Loca;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    public class LTQuest : Quest
    {
        public LTQuest(int id, string name) : base(id, name)
        {
            // The base constructor first sets Type to Quest, and this assignment then replaces it.
            Type = Zenlevel.HOG.Inventory.ItemType.LimitedTimeQuest;
        }
    }

    // Loot : is an collectible item required by a Quest Item in order to be succeeded.
    public class Loot : Item, ICustomSpriteOwner
    {
        // with 'Priority' we can force a loot to appear first on the leader board
        [Header("Loot Item - Quest specific item drop")]
        [SerializeField] private int priority;
        [SerializeField, ForeignKey(typeof(Location))] private int[] locations;
        [SerializeField] private float[] dropRate;
        [SerializeField, ObjectName(typeof(Sprite))] private string customImage;
        /// <summary>
        /// Unlike Quest, Loot passes its type to the base constructor and then sets its id and
        /// name.
        /// </summary>
        public Loot(int id, string name)
            : base(ItemType.Loot)
        {
            Id = id;
            ItemName = name;
        }
        public string Preview
        {
            get
            {
                // Utils resolves the sprite name from this item and the icon key.
                return Utils.GetSpriteName(this, "icon");
            }
        }
        public int Priority { get { return priority; } }
        public int[] LocationsUId { get { return locations; } }
        public float[] DropRate { get { return dropRate; } }
        public string CustomSpriteName { get { return customImage; } }
    }

    public class Quest : Item
    {
        [Header("Unlock requirements ")]
        [SerializeField] private ReorderableListValue unlockRequirements;
        [Header("Loot Items required to succeed")]
        [SerializeField] private ReorderableListValue lootItems;
        [Header("Rewards")]
        [SerializeField] private ReorderableListValue rewards;
        [SerializeField] private ReorderableListValue outdateBeat;
        [SerializeField] private bool randomDraw;
        /// <summary>
        /// This private flag has no SerializeField, so Unity does not save it; it exists only at
        /// runtime through QuickOpen.
        /// </summary>
        private bool quickOpen;

        /// <summary>
        /// Defaults to All.
        /// </summary>
        [SerializeField, EnumFlags] private Zenlevel.HOG.GameMode.HOGGameModeType hogGameMode = HOGGameModeType.All;

        public Quest(int id, string name)
        {
            Id = id;
            ItemName = name;
            Type = Zenlevel.HOG.Inventory.ItemType.Quest;
        }

        public bool QuickOpen
        {
            get { return quickOpen; }
            set { quickOpen = value; }
        }
        public Character Character { get; set; }
        public QuestState AllStates
        {
            get
            {
                // The quest's state is the player's Inventory value for this quest's id, truncated
                // to int and read as QuestState flags; for example, a stored 5 reads as the flags
                // with values 1 and 4.
                return (QuestState)(int)ASingleton<Zenlevel.HOG.Model.ModelManager>.Instance.Player.GetItemValue(Id, PlayerInventoryType.Inventory);
            }
        }

        public Zenlevel.HOG.GameMode.HOGGameModeType HOGGameMode { get { return hogGameMode; } }
        public ReorderableListValue UnlockRequirements { get { return unlockRequirements; } }
        public ReorderableListValue LootItems { get { return lootItems; } }
        public ReorderableListValue Rewards { get { return rewards; } }
        public bool RandomDraw { get { return randomDraw; } }

        /// <summary>
        /// Get the quest story text. Automtically chooses "qIntro" or "qOutro".
        /// </summary>
        public string GetNarrativeText()
        {
            // A quest counts as active while Active is set and Completed is not.
            bool isActive = HasStateActive(QuestState.Active) && !HasStateActive(QuestState.Completed);
            if (isActive)
            {
                if (outdateBeat.Count > 0 && outdateBeat[0] != null)
                {
                    // Only the first outdateBeat entry is checked. The intro stays while the
                    // player's value for that item is at most the entry's Value; for example,
                    // Value 2 with a player value of 3 switches to the outro.
                    isActive = ASingleton<ModelManager>.Instance.Player.GetItemValue(outdateBeat[0].Item, PlayerInventoryType.Inventory) <= outdateBeat[0].Value;
                }
            }

            if (isActive)
            {
                // A localization reference that has a value is used; otherwise the text is looked
                // up by the same loca id.
                LocaIdItem locaIdItem = Localization.GetReference(Utils.GetLocaId(this, "qIntro"));
                return (!locaIdItem.HasValue()) ? Localization.GetLocaText(Utils.GetLocaId(this, "qIntro")) : locaIdItem.Value;
            }
            else
            {
                LocaIdItem locaIdItem = Localization.GetReference(Utils.GetLocaId(this, "qOutro"));
                return (!locaIdItem.HasValue()) ? Localization.GetLocaText(Utils.GetLocaId(this, "qOutro")) : locaIdItem.Value;
            }
        }

        public bool HasStateActive(QuestState state)
        {
            // Every bit of state must be set, so a combined state needs all of its flags, and a
            // state of 0 always passes.
            return (AllStates & state) == state;
        }

        public Transaction GetStateTransaction(int newState)
        {
            // A single overwrite sets the quest item's value to newState, which AllStates then
            // reads back as flags.
            Transaction trans = new Transaction() {
                Overwrites = { new TransactionElement(Id, newState) }
            };
            return trans;
        }

        public Transaction GetQuestTransaction()
        {
            Transaction trans = new Transaction();
            // The required loot is debited and the rewards are credited within the same
            // transaction.
            for (int i = 0; i < lootItems.Count; ++i)
            {
                trans.Debits.Add(new TransactionElement(lootItems[i].Item, lootItems[i].Value));
            }
            for (int i = 0; i < rewards.Count; ++i)
            {
                trans.Credits.Add(new TransactionElement(rewards[i].Item, rewards[i].Value));
            }
            return trans;
        }

        public List<KeyValuePair<Loot, int>> GetLootAmountPairsTbCollected(bool includeCollected = false)
        {
            List<KeyValuePair<Loot, int>> lootAmountPairs = new List<KeyValuePair<Loot, int>>();
            for (int i = 0; i < lootItems.Count; ++i)
            {
                int lootItemId =  lootItems[i].Item;
                int totalAmount = lootItems[i].Value;
                int collectedAmount = (int)ASingleton<ModelManager>.Instance.Player.GetItemValue(lootItems[i].Item, Profile.PlayerInventoryType.Inventory);
                // Fully collected loot is skipped, and loot ids missing from the item database are
                // dropped without notice; for example, 5 needed with 2 collected adds the pair
                // (loot, 3).
                if(collectedAmount >= totalAmount)
                    continue;
                
                Loot loot;
                if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(lootItemId, out loot))
                {
                    lootAmountPairs.Add(new KeyValuePair<Loot, int>(loot, totalAmount - collectedAmount));
                }
            }

            return lootAmountPairs;
        }        
    }

    static class QuestUtils
    {
        public static bool IsActive(this QuestState states, QuestState state)
        {
            // This is the same test as Quest.HasStateActive, but it runs on a QuestState value the
            // caller already holds.
            return (states & state) == state;
        }

        public static bool IsAnyActive(this QuestState states, QuestState state)
        {
            // True when state shares at least one flag with states, whereas IsActive needs all of
            // them.
            return (states & state) != 0;
        }
    }

    public class Task : Quest
    {
        public Task(int id, string name) : base(id, name)
        {
            Type = Zenlevel.HOG.Inventory.ItemType.Task; ;
        }
    }

    public class QuestNarrative : Item
    {
        [SerializeField] private string introLocaId;
        [SerializeField] private string outroLocaId;
    }
}

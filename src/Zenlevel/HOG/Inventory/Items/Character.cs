/*
 * Defines a character item with an availability flag, links to its quests and quest mastery, the
 * unlock that gates it, and a table of trust levels. The character's trust is the player's
 * inventory quantity stored under the character's own Id. CalculateTrustLevel turns that quantity
 * into a fractional level measured against the table's thresholds. Because it implements
 * IUnlockable through UnlockedByItemId, the IsUnlocked extension decides whether it is open.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Quests;

namespace Zenlevel.HOG.Inventory.Items
{
    public class Character : Item, IUnlockable
    {

        [SerializeField]
        private bool available = false;

        [ForeignKey(typeof(AQuestMastery)), SerializeField]
        private int questMastery;

        [SerializeField]
        private int questMasteryTrustLevel;

        [ForeignKey(typeof(Quest)), SerializeField]
        private int[] quests = null;

        [ForeignKey(typeof(Unlock)), SerializeField]
        private int unlockedBy;

        [SerializeField]
        private TrustLevelList trustLevelList;

        public Character(int id, string name) : base(ItemType.Character)
        {
            Id = id;
            ItemName = name;
        }

        public bool Available
        {
            get { return available; }
        }

        public string Preview
        {
            get { return Utils.GetSpriteName(this, "icon"); }
        }

        public int[] QuestsUids
        {
            get { return quests; }
        }

        public int QuestMasteryUid
        {
            get { return questMastery; }
        }

        public int QuestMasteryTrustLevel
        {
            get { return questMasteryTrustLevel; }
        }

        public long CurrentTrustAmount
        {
            get { return ModelManager.Instance.Player.GetItemValue(Id, PlayerInventoryType.Inventory); }
        }

        public TrustLevelList TrustLevelList
        {
            get { return trustLevelList; }
        }

        /// <summary>
        /// An overrideValue of 0 means "read from inventory"; if the player has no such item, trust
        /// stays 0. Each level's span runs from the previous threshold to its own. With thresholds
        /// [100, 300] and trust 200, level 1 is the first where trust is below the threshold:
        /// (200-100)/(300-100) = 0.5, so the result is 1.5. Trust at or above every threshold
        /// returns the table's Count, and an empty table returns 0.
        /// </summary>
        public float CalculateTrustLevel(long overrideValue = 0)
        {
            long trustValue = overrideValue;
            Character tempCharacterItem;
            if (overrideValue == 0 &&
                ModelManager.Instance.Player.TryGetItem(Id, out tempCharacterItem, PlayerInventoryType.Inventory))
            {
                trustValue = tempCharacterItem.Quantity;
            }

            float level = 0f;
            for (; level < trustLevelList.Count; level++)
            {
                if (trustValue < trustLevelList[(int) level].TrustRequirement)
                {
                    float requiredAmount = trustLevelList[(int) level].TrustRequirement;
                    if (level > 0)
                    {
                        trustValue -= trustLevelList[(int) level - 1].TrustRequirement;
                        requiredAmount -= trustLevelList[(int) level - 1].TrustRequirement;
                    }

                    float diff = ((float) trustValue / (float) requiredAmount);

                    return level + diff;
                }
            }

            return level;
        }

        public int UnlockedByItemId
        {
            get { return unlockedBy; }
        }
        
        /// <summary>
        /// Appends the level to the character's narrative loca id, as in "&lt;narrative id&gt;.2"
        /// for level 2.
        /// </summary>
        public string GetNarrativeLocaIdForLevel(int level)
        {
            return string.Format("{0}.{1}", Utils.GetLocaId(this, "narrative"), level);
        }
    }
}

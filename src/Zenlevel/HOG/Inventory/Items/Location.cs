/*
 * Location item tied to a scene, gated by an Unlock, and carrying an ordered list of mastery
 * milestones, each with a score and an optional game mode. The milestones drive three things: the
 * fractional mastery level for a score, the highest milestone score, and which game modes are
 * listed and open. Mode availability compares milestones against the player's inventory value
 * stored under this location's Id.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    public class Location : Item, IUnlockable
    {

        [SerializeField]
        private string sceneName = null;

        /// <summary>
        /// -1 means no unlock is required, as handled by IsUnlocked.
        /// </summary>
        [ForeignKey(typeof(Unlock)), SerializeField]
        private int unlockedBy = -1;

        [SerializeField]
        private ReorderableListMastery masteryMilestones = new ReorderableListMastery();

        public int UnlockedByItemId
        {
            get { return unlockedBy; }
        }

        public string BGImage
        {
            get { return Utils.GetSpriteName(this, "bg"); }
        }

        public int MasteryCount()
        {
            return masteryMilestones.Count;
        }

        public ReorderableListMastery MasteryMilestones
        {
            get { return masteryMilestones; }
        }

        /// <summary>
        /// Out-of-range levels are clamped, so with three milestones level 5 reads index 2 and -1
        /// reads index 0. The list must not be empty.
        /// </summary>
        public int ScoreToMilestone(int level)
        {
            return masteryMilestones[Mathf.Clamp(level, 0, MasteryCount() - 1)].Score;
        }

        public string GetSceneName()
        {
            return sceneName;
        }

        /// <summary>
        /// Builds the asset bundle name from the lowercased scene name, for example scene "Harbor"
        /// gives "level_harbor". sceneName must be set.
        /// </summary>
        public string GetBundleName()
        {
            return "level_" + sceneName.ToLower();
        }

        public string GetLocaKey()
        {
            return "location." + ItemName;
        }

        /// <summary>
        /// Returns the last milestone's score rather than a level count, or 0 when there are no
        /// milestones.
        /// </summary>
        public float MaxLevel()
        {
            if(masteryMilestones.Count > 0)
            {
                return masteryMilestones[masteryMilestones.Count - 1].Score;
            }

            return 0;
        }

        /// <summary>
        /// Interpolates between milestone scores the same way Character.CalculateTrustLevel does.
        /// With milestones [1000, 3000], score 2000 gives 1 + 1000/2000 = 1.5, and score 500 gives
        /// 0.5. A score at or above the last milestone returns Count.
        /// </summary>
        public float CalculateMasteryLevel(long score)
        {
            float level = 0f;
            for(; level < masteryMilestones.Count; level++)
            {
                if(score < masteryMilestones[(int)level].Score)
                {
                    float requiredAmount = masteryMilestones[(int)level].Score;
                    if(level > 0)
                    {
                        score -= masteryMilestones[(int)level - 1].Score;
                        requiredAmount -= masteryMilestones[(int)level - 1].Score;
                    }

                    float diff = ((float)score / (float)requiredAmount);

                    return level + diff;
                }
            }

           return level;
        }

        /// <summary>
        /// Classic is always first and always marked available. Every other mode found on a
        /// milestone, except None, is added once in milestone order. availabilty is filled in step,
        /// so index i in both lists describes the same mode.
        /// </summary>
        public List<HOGGameModeType> GetAllAvailableModes(out List<bool> availabilty)
        {
            List<HOGGameModeType> availableVariations = new List<HOGGameModeType>(){HOGGameModeType.Classic};
            availabilty = new List<bool>(availableVariations.Count);
            availabilty.Add(true);
            for (int i = 0; i < masteryMilestones.Count; ++i)
            {
                HOGGameModeType variation = masteryMilestones[i].HOGGameModeType;
                if (!availableVariations.Contains(variation) && variation != HOGGameModeType.None)
                {
                    availableVariations.Add(variation);
                    availabilty.Add(IsGameVariationAvailable(variation));
                }
            }
            
            return availableVariations;
        }

        /// <summary>
        /// Classic is always open. Any other mode needs a milestone whose score the player's value
        /// strictly exceeds, and whose mode flags contain every bit of the requested variation. A
        /// value equal to a milestone's score does not open that milestone's mode.
        /// </summary>
        public bool IsGameVariationAvailable(HOGGameModeType variation)
        {
            if (variation == HOGGameModeType.Classic)
            {
                return true;
            }
            
            for (int i = 0; i < masteryMilestones.Count; i ++)
            {
                if (ModelManager.Instance.Player.GetItemValue(Id, PlayerInventoryType.Inventory) > masteryMilestones[i].Score)
                {
                    if ((variation & masteryMilestones[i].HOGGameModeType) == variation)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}

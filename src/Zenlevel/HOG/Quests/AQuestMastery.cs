/*
 * Abstract ScriptableObject base for quest mastery assets: it stores a serialized title and reward
 * payout list, exposed read-only, and makes subclasses implement Init, Dispose and Succeeded.
 */
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    public abstract class AQuestMastery : ScriptableObject
    {
        public string Title { get { return title; } }
        public Inventory.Items.ReorderableListValue RewardPayout { get { return rewardPayout; } }

        [SerializeField]
        private string title;

        [SerializeField]
        private Inventory.Items.ReorderableListValue rewardPayout;
        
        public abstract void Init();
        public abstract void Dispose();
        public abstract bool Succeeded();
    }
}

/*
 * TrustLevelEntry is one row of a character's trust table: the trust needed, the TrustLevel item
 * given as the reward, and the name of a dialogue state machine. TrustLevelList is its
 * serializable list. TrustLevel is an item pack tied to a character id, and GetCharacter resolves
 * that id through the item database, returning null when nothing is found.
 */
using System;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.StateMachine;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    [Serializable]
    public class TrustLevelEntry : AReorderableListEntry
    {

        [SerializeField]
        public long TrustRequirement = 0;

        [ForeignKey(typeof(TrustLevel)), SerializeField]
        public int Reward;

        [ObjectName(typeof(StateMachineComponent))]
        [SerializeField]
        public string RewardDialogueFSM = null;
    }

    [Serializable]
    public class TrustLevelList : ReorderableList<TrustLevelEntry> {}

    public class TrustLevel : ItemPack
    {

        [ForeignKey(typeof(Character)), SerializeField]
        protected int characterId;

        public int CharacterId
        {
            get { return characterId; }
        }

        public Character GetCharacter()
        {
            Character character;
            if(ModelManager.Instance.ItemDatabase.TryGetItemById(CharacterId, out character))
            {
                return character;
            }
            return null;
        }
    }
}

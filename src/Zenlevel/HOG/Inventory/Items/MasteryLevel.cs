/*
 * Serializable milestone entry in a location's mastery list: a score threshold and the game mode
 * tied to it, with None meaning no mode. ReorderableListMastery is the concrete list type used for
 * serialization.
 */
using System;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.GameMode;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
    [Serializable]
    public class MasteryLevel : AReorderableListEntry
    {

        [SerializeField]
        private int score = 0;

        [SerializeField]
        private HOGGameModeType hogGameModeType = HOGGameModeType.None;

        public int Score
        {
            get { return score; }
        }

        public HOGGameModeType HOGGameModeType
        {
            get { return hogGameModeType; }
        }

    }

    [Serializable]
    public class ReorderableListMastery : ReorderableList<MasteryLevel> {}
}

/*
 * Item that records which game mode it belongs to and exposes it read-only.
 */
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using UnityEngine.Serialization;

namespace Zenlevel.HOG.Inventory.Items
{
    public class ScoreContainer : Item
    {
        [SerializeField]
        private GameModeType gameMode;

        public GameModeType GameMode
        {
            get { return gameMode; }
        }
    }
}

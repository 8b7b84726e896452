/*
 * Snapshot of combo state, kept by ScoreManager's LastScoreEventVO: combo size, the absolute game
 * time at which the combo next drops, the maximum chain, and a step config read from the combo
 * step list.
 */
using UnityEngine;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Config;

namespace Zenlevel.HOG.GameMode
{
    public class ScoreEventVO
    {
        public ScoreEventVO()
        {
        }

        public int ComboSize
        {
            get;
            set;
        }

        public float ComboTimer
        {
            get;
            set;
        }

        public int MaxComboChain
        {
            get;
            set;
        }

        public ComboStepConfiguration ComboStepConfig
        {
            get;
            set;
        }

    }
}

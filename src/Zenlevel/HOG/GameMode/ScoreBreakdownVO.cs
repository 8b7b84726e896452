/*
 * Serializable score totals held as long values. ScoreManager adds each pick, bonus and time score
 * to its own category and also to TotalScore.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [System.Serializable]
    public class ScoreBreakdownVO
    {
        public ScoreBreakdownVO()
        {
        }

        public long TotalScore { get; set; }
        public long BonusScore { get; set; }
        public long TimeScore { get; set; }
        public long PickScore { get; set; }
    }
}

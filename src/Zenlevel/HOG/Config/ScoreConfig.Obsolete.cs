/*
 * Deprecated scoring rules: a score multiplier chosen from play time and stars earned, and a table
 * mapping level indexes to points.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.HOG.GameSession;

namespace Zenlevel.HOG.Config
{
    [System.Obsolete("Use ScoreMultiplierItem instead")]
    [System.Serializable]
    public class ScoreMultiplier {
        public float minGameTime = 300;
        public float maxGameTime = 420;
        public float time0Stars = 1.0f;
        public float time1Stars = 1.2f;
        public float time2Stars = 1.5f;
        public float time3Stars = 2.0f;

        public float calculateModifier(int starsEarned, float gameTimeInSeconds) {
            // Maps play time to a bonus from 0 to 3. It is 3 at or below minGameTime and 0 at or
            // above maxGameTime; in between, the bonus is the linear position rounded up. With the
            // defaults, 360 s gives ceil((420 - 360) / 120 * 3) = ceil(1.5) = 2.
            float time = gameTimeInSeconds <= minGameTime ? 
                                            3 : 
                                     gameTimeInSeconds >= maxGameTime ? 
                                            0 : 
                                     Mathf.Ceil(((maxGameTime - gameTimeInSeconds)/(maxGameTime - minGameTime)) * 3);
            float modifiedScore = 0;
            float[] multipliers = new float[4] { time0Stars, time1Stars, time2Stars, time3Stars };

            // Averages the time bonus and the stars, rounding up, to pick a multiplier. A time
            // bonus of 2 with 3 stars gives ceil(2.5) = 3, which selects time3Stars (2.0). The
            // index stays within 0..3 only while time + starsEarned is at most 6.
            modifiedScore = multipliers[Mathf.CeilToInt((time + starsEarned)/2f)];

            return modifiedScore;
        }
    }

    [System.Obsolete("Use GameModeConfig instead")]
    [System.Serializable]
    public class ScoreConfig
    {

        public int maxStarCount
        {
            get {
                int max = 0;
                foreach (KeyValuePair<int, int> pair in score) {
                    if (pair.Key > max)
                        max = pair.Value;
                }
                return max;
            }
        }

        //Points per level (index)
        public Dictionary<int, int> score = new Dictionary<int, int>(){
			{1, 3000}, // max but expert required
			{2, 2000}, // 100.0%
			{3, 1800}, //  90.0%
			{4, 1600}, //  80.0%
			{5, 1400}, //  70.0%
			{6, 1200}, //  60.0%
			{7, 1000}, //  50.0%
			{8,  800}, //  40.0%
			{9,  600}, //  30.0%
			{10, 400}, //  20.0%
			{11, 200}, //  10.0%
			{12,   0}, //   0.0%
		};
    }
}

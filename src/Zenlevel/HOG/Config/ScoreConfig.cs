/*
 * Score tuning asset: a base score, a base combo multiplier and an ordered array of combo steps,
 * each giving a duration, a multiplier and a color.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.Config
{
    [Serializable]
    public class ComboStepConfiguration
    {
        [SerializeField]
        float duration;
        [SerializeField]
        float multiplier;
        [SerializeField]
        Color color;

        /// <summary>
        /// Because steps are class instances held by the asset's array, setting these at runtime
        /// changes the data seen by every reader of that asset.
        /// </summary>
        public float Duration { get { return this.duration; } set { this.duration = value; } }
        public float Multiplier { get { return this.multiplier; } set { this.multiplier = value; } }
        public Color Color { get { return this.color; } set { this.color = value; } }
    }

    [CreateAssetMenu(fileName = "ScoreConfig", menuName = "Configuration/Gameplay/ScoreConfig")]
    public class ScoreConfig : ScriptableObject
    {

        [SerializeField]
        protected float baseComboMultiplier;

        [SerializeField]
        protected long  baseScoreValue;

        [SerializeField]
        protected ComboStepConfiguration[] comboSteps;

        public ComboStepConfiguration[] ComboSteps
        {
            // Returns the array itself, so changes made by callers reach the asset.
            get { return this.comboSteps; }
        }

        public int MaxComboChain
        {
            // The chain length equals the number of configured steps; an empty array gives 0.
            get { return this.comboSteps.Length; }
        }

        public long BaseScoreValue
        {
            get { return this.baseScoreValue; }
        }

        public float BaseComboMultiplier
        {
            get { return this.baseComboMultiplier; }
        }
    }
}

/*
 * ScriptableObject asset holding a serialized list of mastery nodes. The property returns that
 * same list by reference, so callers can still change its contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    [CreateAssetMenu(fileName = "MasteryConfig", menuName = "Configuration/Mastery/MasteryConfig")]
    public class MasteryConfig : ScriptableObject
    {
        [SerializeField]
        private List<ASceneMasteryConfig> masteryConfigs;

        public List<ASceneMasteryConfig> MasteryConfigs
        {
            get { return masteryConfigs; }
        }
    }
}

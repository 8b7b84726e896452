/*
 * Quest mastery asset created through the Quests/ScoreQuestMastery menu; it adds a serialized
 * minimum point count, set in the editor, to the inherited fields.
 */
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    [CreateAssetMenu(menuName = "Quests/ScoreQuestMastery")]
    public class ScoreQuestMastery : AQuestMastery
    {
        [SerializeField]
        private int minPointsTbScored;

        public override void Init()
        {
        }

        public override void Dispose()
        {
        }

        public override bool Succeeded()
        {
            return false;
        }
    }
}

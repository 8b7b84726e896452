/*
 * Quest mastery asset created through the Quests/TimeQuestMastery menu; it adds a serialized
 * maxTimetoFindItem integer, set in the editor, to the inherited fields.
 */
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    [CreateAssetMenu(menuName = "Quests/TimeQuestMastery")]
    public class TimeQuestMastery : AQuestMastery
    {
        [SerializeField]
        private int maxTimetoFindItem;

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

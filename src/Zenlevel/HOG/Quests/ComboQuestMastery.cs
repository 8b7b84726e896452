/*
 * Quest mastery asset created through the Quests/ComboQuestMastery menu; it adds no data beyond
 * the inherited title and reward payout.
 */
using UnityEngine;

namespace Zenlevel.HOG.Quests
{
    [CreateAssetMenu(menuName = "Quests/ComboQuestMastery")]
    public class ComboQuestMastery : AQuestMastery
    {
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

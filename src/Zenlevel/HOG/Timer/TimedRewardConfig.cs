/*
 * Designer asset listing item ids; TimedRewardsExtension reads IdsList to choose which owned items
 * get timers and which finished timers to handle.
 */
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.Timer
{
    [CreateAssetMenu(fileName = "TimedRewards", menuName = "Config/Systems/TimedRewards")]
    public class TimedRewardConfig : ScriptableObject
    {

        [ForeignKey(typeof(ITimedItem))]
        [SerializeField] private int[] idsList;
        
        public int[] IdsList { get { return idsList; } }

    }
}

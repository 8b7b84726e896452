/*
 * Balancing asset that maps remaining time to a price along a piecewise-linear curve of
 * minute-to-cost entries; for correct interpolation, entries must be sorted by ascending minute
 * key.
 */
using UnityEngine;
using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.Timer
{
    [CreateAssetMenu(fileName = "TimerLockCostCurveConfig", menuName = "Balancing/New TimerLockCostCurveConfig")]
    public class TimerLockCostCurveConfig : ScriptableObject
    {
        [SerializeField] private ReorderableListKeyValueInt minutesVsCost;

        /// <summary>
        /// Returns 0 when the curve has no entries.
        /// </summary>
        public int GetPrice(double remainingSeconds)
        {
            if (minutesVsCost.Items.Count == 0)
            {
                return 0;
            }

            // Truncated minutes only pick the segment; interpolation below uses the exact seconds.
            int remainingMinutes = (int)(remainingSeconds / 60);

            KeyValueIntEntry prev = minutesVsCost.Items[0];
            for (int i = 0; i < minutesVsCost.Items.Count; i++)
            {
                KeyValueIntEntry curr = minutesVsCost.Items[i];
                if (curr.Key > remainingMinutes)
                {
                    // Times below the first key return the first cost, with no slope toward zero.
                    if (i == 0)
                    {
                        return curr.Value;
                    }
                    int secondsDiff = curr.Key * 60 - prev.Key * 60;
                    int costDiff = curr.Value - prev.Value;
                    // With entries (10,5) and (30,15) and 1200 s remaining: secondsDiff 1200,
                    // costDiff 10, (1200-600)*10/1200 = 5, plus 5 gives 10.
                    return (int)((remainingSeconds-prev.Key*60) * costDiff / secondsDiff) + prev.Value;
                }
                prev = curr;

            }

            // At or beyond the last key, the price stays at the last entry's cost.
            return prev.Value;

        }
    }
}

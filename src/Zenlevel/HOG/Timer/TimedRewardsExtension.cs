/*
 * Links the configured timed-reward items to TimerManager. Initialize needs ConfigManager and the
 * player model ready. It caches the ids, subscribes to TimerFinishedSignal, and then starts a
 * timer for each listed item the player holds in the main inventory that has none yet. When one of
 * those timers finishes, the item's TimedItemPack supplies a transaction, chosen by execution
 * count, which goes to TransactionManager.
 */
using System;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Transactions;

namespace Zenlevel.HOG.Timer
{
    public class TimedRewardsExtension : ITimedExtension
    {
        /// <summary>
        /// Cached in Initialize; OnTimerFinished uses it to filter timers, so Initialize must run
        /// before any finish arrives.
        /// </summary>
        private int[] Ids;

        public TimedRewardsExtension() { }

        public void Initialize()
        { 
            //Get Actual Ids
            Ids = ASingleton<ConfigManager>.Instance.TimedRewards.IdsList;

            //Suscribe to relevant signals
            Signals.Get<TimerFinishedSignal>().AddListener(OnTimerFinished);

            //Activate timers
            for (int i=0; i<Ids.Length; i++)
            {
                int id = Ids[i];
                
                Item rewardsItemPack;
                
                if (ModelManager.Instance.Player.TryGetItem(id, out rewardsItemPack, PlayerInventoryType.Inventory))
                {
                    // An id that already has a timer, such as one TimerManager recovered from the
                    // profile before extensions are created, keeps its running countdown.
                    if (TimerManager.Instance.GetTimer(rewardsItemPack.Id) == null)
                    {
                        TimerManager.Instance.StartTimer((ITimedItem)rewardsItemPack);
                    }
                }
            }
        }

        private void OnTimerFinished(Timer timer)
        {
            // TimerFinishedSignal fires for every timer, so ids outside the configured list are
            // ignored.
            if(Array.IndexOf(Ids,timer.Id) == -1)
            {
                return;
            }

            Item rewardItemPack;

            // Only items found in the database that are TimedItemPack can grant a reward; anything
            // else returns silently.
            if (!ModelManager.Instance.ItemDatabase.TryGetItemById(timer.Id, out rewardItemPack) || !(rewardItemPack is TimedItemPack) )
            {
                return;
            }

            TimedItemPack timedRewardItemPack = (TimedItemPack)rewardItemPack;

            // TimesExecuted selects the transaction, so successive completions of the same timer
            // may grant different rewards.
            Transaction setup = timedRewardItemPack.GetTransaction(timer.TimesExecuted);

            var result = ASingleton<TransactionManager>.Instance.AttemptTransaction(setup);

        }

    }
}

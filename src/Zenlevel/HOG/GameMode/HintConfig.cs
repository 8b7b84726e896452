/*
 * Spends hints and chooses which requested hidden objects a hint points to. HintManager listens
 * for game-mode start, where it resets per-hint usage counts and, in HiddenObject mode, takes the
 * requested-object set from HOGameModeData. On HintConsumedSignal it checks the hint's use limit
 * and tries a transaction that debits one unit of the hint's id. On success it dispatches
 * HintTriggeredSignal, records the use and dispatches DisplayHintSignal with shuffled targets; on
 * failure it pauses the timer and opens the hint shop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlevel.HOG.Shop;
using DG.Tweening;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class HintManager : ASingleton<HintManager>
    {
        private Dictionary<Hint, int> usedHints = new Dictionary<Hint, int>();
        private HashSet<HiddenObject> requestedObjects = new HashSet<HiddenObject>();
        public HashSet<HiddenObject> RequestedObjects
        {
            get { return requestedObjects; }
        }



        protected override void Awake()
        {
            base.Awake();
            // These listeners are removed in OnDestroy.
            Signals.Get<HintConsumedSignal>().AddListener(OnHintConsumed);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
        }

        protected void OnDestroy()
        {
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<HintConsumedSignal>().RemoveListener(OnHintConsumed);
        }

        void OnGameModeStarted(GameModeType gameModeType, IGameModeStartupData data)
        {
            // Usage counts reset on every mode start, not only in HiddenObject mode; other modes
            // keep the previous requested set.
            usedHints.Clear();
            switch (gameModeType)
            {
                case GameModeType.HiddenObject:
                    HOGameModeData hogmd = data as HOGameModeData;
                    if (hogmd == null)
                    {
                        Debug.LogError("[HiddenObjectListPanel] The passed in game data is not for hidden object game mode!");
                        return;
                    }

                    requestedObjects = hogmd.CurrentObjects;
                    break;
            }
        }



        private void OnHintConsumed(Hint hint)
        {
            int usedHintCount = 0;
            // TryGetValue leaves the count at 0 for a hint not used yet.
            usedHints.TryGetValue(hint, out usedHintCount);
            // MaxUses 0 means no limit; with MaxUses 3, uses are allowed at counts 0, 1 and 2.
            // Once the limit is reached the call does nothing, and no shop opens.
            if ((hint.MaxUses == 0) || (usedHintCount < hint.MaxUses))
            {                
                Transaction transaction = new Transaction();
                transaction.Debits.Add(new TransactionElement(hint.Id, 1));

                if (ASingleton<TransactionManager>.Instance.AttemptTransaction(transaction))
                {
                    Signals.Get<HintTriggeredSignal>().Dispatch(hint);
                    usedHintCount++;
                    // Remove followed by Add replaces the stored count with the incremented one.
                    usedHints.Remove(hint);
                    usedHints.Add(hint, usedHintCount);

                    TriggerDisplayHint(hint);
                }
                else
                {
                    // missing materials - open up a shop dialog so they can reload hints
                    ShopDialogProperties shopDialogProperties = new ShopDialogProperties(ShopCategory.Hints, "game_use_hint");
                    shopDialogProperties.IsPopup = true;
                    // The timer is paused before the shop dialog opens.
                    ASingleton<TimerManager>.Instance.Pause();
                    ASingleton<UIManager>.Instance.OpenDialog<ShopDialogProperties>("ShopDialog", shopDialogProperties);
                }
            }
        }

        public void TriggerDisplayHint(Hint hint)
        {
            // With no requested objects, no DisplayHintSignal is sent.
            if (requestedObjects.Count > 0)
            {
                List<HiddenObject> shuffled = new List<HiddenObject>(requestedObjects);
                Utils.Shuffle(shuffled);
                if (hint.HintType == HintType.FindMany || hint.HintType == HintType.Find)
                {
                    // Find and FindMany receive every requested object in shuffled order; other
                    // types get the first Amount, capped at the count. For example, Amount 2 of 5
                    // objects gives 2 random objects, and Amount 9 gives all 5.
                    shuffled = shuffled.GetRange(0, shuffled.Count);
                }
                else
                {
                    shuffled = shuffled.GetRange(0, Mathf.Min(hint.Amount, shuffled.Count));
                }
                Signals.Get<DisplayHintSignal>().Dispatch(shuffled, hint);
            }
        }
    }

    public class HintConsumedSignal : ASignal<Hint> { }
    public class HintTriggeredSignal : ASignal<Hint> { }
    /// <summary>
    /// Carries the chosen target objects along with the hint that selected them.
    /// </summary>
    public class DisplayHintSignal : ASignal<IList<HiddenObject>, Hint> { }
}

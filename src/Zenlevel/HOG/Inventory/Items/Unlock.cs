/*
 * Unlock item that gates other content. It lists prerequisite item amounts the player must hold,
 * costs that are debited on purchase, an optional timer lock and an icon. Purchase sends
 * TransactionManager a transaction that debits each cost and overwrites the unlock's own quantity
 * with 1. A running timer can instead be skipped by paying a cost priced from a config curve by
 * the seconds left; that also overwrites the quantity to 1 and tells TimerManager to skip. Timer
 * state is looked up in TimerManager by the unlock's Id, and WasBought records a successful
 * purchase or skip on this instance.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using UnityEngine;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.Profile;

namespace Zenlevel.HOG.Inventory.Items
{
    public class Unlock : Item, ITransactionable, ITimedItem, ICustomSpriteOwner
    {

        [SerializeField]
        private ReorderableListValue preRequisites;

        [SerializeField]
        private ReorderableListValue costs;

        [ObjectName(typeof(Sprite)), SerializeField]
        private string customIcon;

        [Header("Timer")]
        [SerializeField]
        private UnlockTimerType unlockTimerType = UnlockTimerType.None;


        [SerializeField]
        private int timerDurationInSec;

        /// <summary>
        /// Item id paid to skip the timer. Any negative value falls back to hard currency in
        /// GetSkipCost.
        /// </summary>
        [ForeignKey(typeof(Item)), SerializeField]
        private int unlockSkipCost = -1;

        public int TimerDurationInSec
        {
            get { return timerDurationInSec; }
        }

        public UnlockTimerType UnlockTimerType
        {
            get { return unlockTimerType; }
        }

        public TimerType TimerType
        {
            get { return TimerType.Default; }
        }

        public bool TimerPushNotify
        {
            get { return false; }
        }

        public bool TimerAutoRemove
        {
            get { return false; }
        }

        public bool TimerSaveToProfile
        {
            get { return true; }
        }

        public ReorderableListValue PreRequisites
        {
            get { return preRequisites; }
        }

        public ReorderableListValue Costs
        {
            get { return costs; }
        }

        public string CustomSpriteName
        {
            get { return customIcon; }
        }

        /// <summary>
        /// A time block needs both a timer type other than None and a positive duration, so a type
        /// with 0 seconds blocks nothing.
        /// </summary>
        public bool HasTimeBlock
        {
            get
            {
                return UnlockTimerType != UnlockTimerType.None && timerDurationInSec > 0;
            }
        }

        /// <summary>
        /// False when TimerManager has no timer for this Id, so a time-blocked unlock whose timer
        /// never started stays unpurchasable.
        /// </summary>
        public bool IsTimerDone
        {
            get { return Timer != null && (Timer.IsDone); }
        }

        public Zenlevel.HOG.Timer.Timer Timer
        {
            get { return TimerManager.Instance.GetTimer(Id); }
        }

        /// <summary>
        /// Chapter timers use the chapter curve; every other timer type uses the default curve.
        /// </summary>
        public TimerLockCostCurveConfig UnlockSkipCostCurve
        {
            get
            {
                if(unlockTimerType == UnlockTimerType.Chapter)
                {
                    return ConfigManager.Instance.ChapterTimerSkipCostCurve;
                }
                return ConfigManager.Instance.DefaultTimerSkipCostCurve;
            }
        }

        public bool WasBought { get; private set; }

        /// <summary>
        /// Prices the skip from the curve using the remaining seconds, clamping negative prices to
        /// 0. A timer must exist, since Timer.TimeRemaining is read.
        /// </summary>
        public void GetSkipCost(out int itemId, out int amount)
        {
            if(unlockSkipCost >= 0)
            {
                itemId = unlockSkipCost;
            }
            else
            {
                itemId = CurrencyType.HardCurrency.GetItemId();
            }
            amount = UnlockSkipCostCurve.GetPrice(Timer.TimeRemaining.TotalSeconds);
            if(amount < 0)
            {
                amount = 0;
            }
        }

        /// <summary>
        /// Prerequisites are only checked, never debited. An empty list passes.
        /// </summary>
        public bool HasPrerequisites()
        {
            for(int i = 0; i < preRequisites.Count; i++)
            {
                if(!ModelManager.Instance.Player.HasAmount(preRequisites[i].Item, preRequisites[i].Value, PlayerInventoryType.Inventory))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same check as HasPrerequisites, applied to the costs that GetTransaction will debit. An
        /// empty list passes.
        /// </summary>
        public bool HasCosts()
        {
            for(int i = 0; i < costs.Count; i++)
            {
                if(!ModelManager.Instance.Player.HasAmount(costs[i].Item, costs[i].Value, PlayerInventoryType.Inventory))
                {
                    return false;
                }
            }
            return true;
        }

        public bool CanPurchase()
        {
            return HasPrerequisites() && HasCosts() && (!HasTimeBlock || IsTimerDone);
        }

        /// <summary>
        /// Does not call CanPurchase; success depends only on AttemptTransaction. WasBought is
        /// never reset, so a failed attempt after an earlier success still returns true.
        /// </summary>
        public bool Purchase()
        {
            if(TransactionManager.Instance.AttemptTransaction(GetTransaction()))
            {
                WasBought = true;
            }
            return WasBought;
        }

        public Transaction GetTransaction(int multiplier = 1)
        {
            Transaction tx = new Transaction();
            for(int i = 0; i < costs.Count; i++)
            {
                var debit = new TransactionElement(costs[i].Item, costs[i].Value);
                tx.Debits.Add(debit);
            }
            tx.Overwrites.Add(new TransactionElement(Id, 1));

            return tx;
        }

        /// <summary>
        /// Overload that discards the skip cost outputs.
        /// </summary>
        public bool CanSkipTimer()
        {
            int _;
            int __;
            return CanSkipTimer(out _, out __);
        }

        public bool CanSkipTimer(out int itemCostId, out int itemCostAmount)
        {
            GetSkipCost(out itemCostId, out itemCostAmount);
            return ModelManager.Instance.Player.HasAmount(itemCostId, itemCostAmount, PlayerInventoryType.Inventory);
        }

        /// <summary>
        /// The timer is skipped only after the payment transaction succeeds. On failure, the
        /// previous WasBought value is returned.
        /// </summary>
        public bool SkipTimer()
        {
            if(!TransactionManager.Instance.AttemptTransaction(GetSkipTimerTransaction()))
            {
                return WasBought;
            }
            TimerManager.Instance.SkipTimer(Id);
            WasBought = true;
            return WasBought;
        }

        public Transaction GetSkipTimerTransaction()
        {
            Transaction transaction = new Transaction();
            int itemId;
            int amount;
            GetSkipCost(out itemId, out amount);
            transaction.Debits.Add(new TransactionElement(itemId, amount));
            transaction.Overwrites.Add(new TransactionElement(Id, 1));
            return transaction;
        }

        /// <summary>
        /// With a custom icon, the unlock's own icon sprite is used. Otherwise the first
        /// prerequisite is looked up after the first cost, so a prerequisite that resolves takes
        /// precedence over the cost item. If neither resolves, the unlock's own icon is used.
        /// </summary>
        public string GetSpriteName()
        {
            if(!string.IsNullOrEmpty(customIcon))
            {
                return Utils.GetSpriteName(this, "icon");
            }
            else
            {
                Item costItem = null;
                if(costs.Count > 0)
                {
                    ModelManager.Instance.ItemDatabase.TryGetItemById(costs[0].Item, out costItem);
                }

                if(preRequisites.Count > 0)
                {
                    ModelManager.Instance.ItemDatabase.TryGetItemById(preRequisites[0].Item, out costItem);
                }

                if(costItem != null)
                {
                    return Utils.GetSpriteName(costItem, "icon");
                }
                return Utils.GetSpriteName(this, "icon");
            }
        }

        /// <summary>
        /// Item packs and locations get fixed common icons; every other type uses its own icon
        /// sprite.
        /// </summary>
        public static string GetUnlockSpriteName(Item item)
        {
            switch(item.Type)
            {
                case ItemType.ItemPack:
                    return "icon_common_trust";
                case ItemType.Location:
                    return "icon_common_location";
                default:
                    return Utils.GetSpriteName(item, "icon");
            }
        }

        /// <summary>
        /// Returns an empty string with no prerequisites, "storymap." plus the first prerequisite's
        /// name when it resolves, and "EMPTY" when it does not.
        /// </summary>
        public string GetStoryMapLocaId()
        {
            if(PreRequisites.Count == 0)
            {
                return string.Empty;
            }

            Item preReqItem;
            if(ModelManager.Instance.ItemDatabase.TryGetItemById(PreRequisites[0].Item, out preReqItem))
            {
                return string.Format("storymap.{0}", preReqItem.ItemName);
            }
            return "EMPTY";
        }

        /// <summary>
        /// Scans prerequisites in order and stops at the first one found in the player's inventory
        /// whose type is TrustLevel. A trust level prerequisite the player does not hold is not
        /// found.
        /// </summary>
        public bool IsTrustLevelUnlock(out TrustLevel trustLevelItem)
        {
            trustLevelItem = null;

            for(int i = 0; i < PreRequisites.Items.Count; ++i)
            {
                Item trustLevelQuery;
                if(ModelManager.Instance.Player.TryGetItem(PreRequisites[i].Item, out trustLevelQuery, PlayerInventoryType.Inventory)
                    && trustLevelQuery.Type == ItemType.TrustLevel)
                {
                    trustLevelItem = trustLevelQuery as TrustLevel;
                    break;
                }
            }

            return trustLevelItem != null;
        }
    }
}

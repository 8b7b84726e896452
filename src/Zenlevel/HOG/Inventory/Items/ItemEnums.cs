/*
 * Item-related enums; QuestState and BoosterType are flags that combine by bit.
 */
using System;

namespace Zenlevel.HOG.Inventory.Items
{
    [Flags]
    public enum QuestState
    {
        None = 0,
        /// <summary>
        /// No member takes 2 or 512: values skip from Claimed 1 to Active 4 and from Failed 256 to
        /// Mastered 1024.
        /// </summary>
        Claimed = 1,
        Active = 4,
        Completed = 8,
        Locked = 16,
        Unlocked = 32,
        MadeAvailable = 64,
        Claimable = 128,
        Failed = 256,
        Mastered = 1024,

        /// <summary>
        /// Visible ORs five states to 236 (4+8+32+64+128), so a state shares a bit with Visible
        /// when any of them is set.
        /// </summary>
        Visible = Active | Completed | Unlocked | MadeAvailable | Claimable,
    }

    [Flags]
    public enum BoosterType
    {
        None = 0,
        SlowComboDrain = 1,
        MaxComboStart = 2,
        MaxComboBonus = 4,
    }

    public enum UnlockTimerType
    {
        None = 0,
        Analysis,
        Chapter,
    }

    public enum CurrencyType
    {
        None = 0,
        SoftCurrency,
        HardCurrency,
        Energy
    }

    public enum TutorialState
    {
        None = 0,
        Started,
        Finished,
    }

    public enum AdFeature
    {
        None = 0,
        BonusSpin,
        TimerDiscount,
        Storefront
    }
}

/*
 * Item categories for inventory entries, from plain items to currencies, quests, timers and
 * boosters.
 */
namespace Zenlevel.HOG.Inventory
{
    public enum ItemType
    {
        /// <summary>
        /// Values are implicit, so inserting a member shifts every later value by one.
        /// </summary>
        None = 0,
        Item,
        Unlock,
        CurrencyPack,
        Quest,
        Location,
        ScoreContainer,
        Loot,
        Character,
        Wallet,
        LimitedTimeQuest,
        Chapter,
        Hint,
        Notification,
        ItemPack,
        TimedItemPack,
        Booster,
        Tutorial,
        TrustLevel,
        ShopItemPack,
        AdToken,
        Task
    }
}

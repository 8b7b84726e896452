/*
 * Flag categories for shop entries, each with its own bit; Coins|Hints is 18.
 */
namespace Zenlevel.HOG.Shop
{
    using System;

    [Flags]
    public enum ShopCategory
    {
        None = 0,
        Offer = 1,
        Coins = 2,
        Money = 4,
        Energy = 8,
        Hints = 16,
        Boosters = 32
    }
}

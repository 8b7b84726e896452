/*
 * Enums for the hidden-object game: object families, mode and difficulty choices, notifications,
 * hints, scoring and combo changes. The two [Flags] enums use powers of two so values combine with
 * bitwise OR.
 */
using System;

namespace Zenlevel.HOG.GameMode
{
    public enum ObjectFamilyType
    {
        None = 0,
        Lifeforms,
        Beverages,
        Toys,
        Weapon,
        Animal,
        Clothing,
        Masks,
        Police,
        Sports,
        Food,
        Tool,
        Pirate,
        Headgear,
        Container,
        Excluded
    }

    /// <summary>
    /// Each mode has its own bit, so several can be set at once; Classic|Memory is 5.
    /// </summary>
    [Flags]
    public enum HOGGameModeType
    {
        None = 0,
        Classic = 1,
        ScrambleLetters = 2,
        Memory = 4,
        ReverseLetters = 8,
        Random = 16,
        TimeLimit = 32,
        Chain = 64,
        WordFamily = 128,
        Hangman = 256,
        /// <summary>
        /// All ORs the nine mode bits to 511, so it shares a bit with any single mode.
        /// </summary>
        All = Classic | ScrambleLetters | Memory | ReverseLetters |
              Random | TimeLimit | Chain | WordFamily | Hangman
    }

    /// <summary>
    /// Flags again: HiddenObject|Photo gives 3.
    /// </summary>
    [Flags]
    public enum GameModeType
    {
        None = 0,
        HiddenObject = 1,
        Photo = 2,
        Inspectable = 4
    }

    public enum HiddenObjectDifficulty
    {
        None = 0,
        Easy,
        Medium,
        Hard
    }

    public enum GameNotificationType
    {
        None = 0,
        StandardNotification,
        GameModeNotification,
        CountdownTimer,
        EnergyDepleted,
        UnPausePlease,
    }

    public enum HintType
    {
        None = 0,
        Find,
        Locate,
        AutoPick,
        FindMany
    }

    public enum ScoreType
    {
        None = 0,
        Pick,
        Time,
        Bonus,
    }

    public enum ComboEventType
    {
        None = 0,
        Increase,
        Decrease,
        Refresh
    }
}

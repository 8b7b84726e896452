/*
 * Holds what the end-game dialog displays: previous and new mastery level, score breakdown, star
 * count, found loot and remaining score.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.UI;

/// <summary>
/// HO game mode end dialog properties.
/// </summary>
[System.Serializable]
public class HOGameModeEndDialogProperties : DialogProperties
{
    public HOGameModeEndDialogProperties() : base(false)
    {
        
    }

    public int PreviousScore { get; set; }

    public Zenlevel.HOG.GameMode.ScoreBreakdownVO ScoreBreakdownVo { get; set; }

    public float Level { get; set; }

    public float PreviousLevel { get; set; }

    public int Stars { get; set; }

    public List<Loot> Loots { get; set; }

    /// <summary>
    /// A value of zero or less makes the dialog show the max-level text.
    /// </summary>
    public float ScoreToNextLevel { get; set; }
}

/*
 * Shows the end-of-game score screen. OnPropertiesSet prepares the static texts and the star box
 * from the previous result. OnEnable then plays a chain in which the pick score, time score and
 * total counters run one after another before the star box animates to the new level. The two
 * buttons only dispatch restart or main-menu signals.
 */
using System.Collections.Generic;
using Zenlevel.HOG;
using Zenlevel.HOG.UI;
using DG.Tweening;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.Loca;
using UnityEngine;
using UnityEngine.UI;

public class HOGameModeEndDialogController : ADialogScreenController<HOGameModeEndDialogProperties>
{
    #region Inspector

    [SerializeField]
    private TextValueAnimator totalScoreText;
    [SerializeField]
    private TextValueAnimator pickScoreText;
    [SerializeField]
    private TextValueAnimator timeScoreText;
    [SerializeField]
    private Text scoreToLevelUpText;
    [SerializeField]
    private Text previousScoreLabel;
    [SerializeField]
    private StarBoxComponent starBox;
    [SerializeField]
    private LootBoxComponent lootBox;

    #endregion

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // A missing breakdown is replaced with an empty one, so AnimateScore can read its scores
        // without a null check.
        if (properties.ScoreBreakdownVo == null)
        {
            properties.ScoreBreakdownVo = new ScoreBreakdownVO();
        }
#pragma warning disable 618
        pickScoreText.SetValue(0);
        timeScoreText.SetValue(0);
        totalScoreText.SetValue(0);
#pragma warning restore 618
        previousScoreLabel.text = Localization.GetLocaText("screen.endgame.score",
                new[] { new KeyValuePair<string, string>("%total%", properties.PreviousScore.ToString("0")) });
        // The star box first shows the previous level. Once its animation ends, the hint below
        // shows the points still needed, or the max-level text when ScoreToNextLevel is 0 or less.
        starBox.SetMasteryLevel(properties.PreviousLevel, properties.Stars, properties.PreviousLevel);
        scoreToLevelUpText.text = string.Empty;
        starBox.CompleteAnimation = () =>
        {
            if (properties.ScoreToNextLevel > 0)
            {
                scoreToLevelUpText.text = Localization.GetLocaText("screen.endgame.neededScore",
                    new[] { new KeyValuePair<string, string>("%total%", properties.ScoreToNextLevel.ToString("0")) });
            }
            else
            {
                scoreToLevelUpText.text = Localization.GetLocaText("screen.endgame.maxLevel");
            }
        };
        lootBox.SetLootFound(properties.Loots);
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        AnimateScore();
    }
    
    public void AnimateScore()
    {
#pragma warning disable 618
        pickScoreText.SetValue(properties.ScoreBreakdownVo.PickScore);
#pragma warning restore 618
        // Each counter's completion starts the next counter and punches the finished one. The
        // total's completion animates the star box from PreviousLevel to Level.
        pickScoreText.CompleteAnimation = () =>
        {
#pragma warning disable 618
            timeScoreText.SetValue(properties.ScoreBreakdownVo.TimeScore);
#pragma warning restore 618
            pickScoreText.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
        };
        timeScoreText.CompleteAnimation = () =>
        {
#pragma warning disable 618
            totalScoreText.SetValue(properties.ScoreBreakdownVo.TotalScore);
#pragma warning restore 618
            timeScoreText.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
        };
        totalScoreText.CompleteAnimation = () =>
        {
            totalScoreText.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
            starBox.SetMasteryLevel(properties.Level, properties.Stars, properties.PreviousLevel, true);
        };
    }

    /// <summary>
    /// Both buttons only dispatch a signal; this controller does not close itself.
    /// </summary>
    public void PlayAgain()
    {
        Signals.Get<RestartGameSessionSignal>().Dispatch();
    }

    public void ReturnToMetagame()
    {
        Signals.Get<ReturnToMainMenuSignal>().Dispatch();
    }
    
}

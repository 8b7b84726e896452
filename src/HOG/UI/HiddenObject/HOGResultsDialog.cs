/*
 * Drives the end-of-session results screen as a staged sequence: score counters, the mastery bar,
 * a mode-unlock banner, then found loot. Story sessions skip straight to the evidence and
 * chapter-progress view. Each stage sets resultScreenState, shows its panel and uses the FillNext
 * coroutine to schedule the next stage after a fixed delay. Within a stage, chained completion
 * callbacks on the counters and bars run the animations in order. A pointer click completes
 * running DOTween tweens, stops pending coroutines and jumps to the following stage. Scene blur is
 * switched on while the dialog is enabled, and ReturnToMetagame restores the earlier value.
 */
using DG.Tweening;
using Source.Zenlevel.HOG.UI;
using Source.Zenlevel.HOG.UI.Component;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;

namespace HOG.UI.HiddenObject
{
	public class HOGResultsDialog : ADialogScreenController<HOGResultsDialogProperties>, IPointerClickHandler
	{
		/// <summary>
		/// Stages in display order. None is the field's default value and makes OnPointerClick
		/// ignore clicks, because that method only acts when resultScreenState &gt; 0.
		/// </summary>
		private enum ResultScreenState
		{
			None,
		    Score,
			Mastery,
			Unlocks,
			Loot
		}

        #region Inspector
        
		[Header("Panels"), SerializeField]
	    private CanvasGroup results;
	    [SerializeField]
	    private CanvasGroup mastery;
	    [SerializeField]
	    private CanvasGroup unlocks;
	    [SerializeField]
	    private CanvasGroup loot;
		[SerializeField]
		private CanvasGroup chapter;

	    [Header("Score"), SerializeField]
	    private RectTransform masteryResults;
	    [SerializeField]
	    private RectTransform storyResults;
	    [SerializeField]
	    private TextValueAnimator objectPointsScore;
	    [SerializeField]
		private TextValueAnimator timeBonusScore;	    
		[SerializeField]
		private TextValueAnimator accuracyBonusScore;
	    [SerializeField]
	    private Text accuracyBonusScoreLabel;
	    [SerializeField]
	    private TextValueAnimator masteryTotalScore;
	    [SerializeField]
	    private TextValueAnimator storyTotalScore;
	    /// <summary>
	    /// A single emitter shared by all counters. Each finished animation reparents it onto that
	    /// counter, keeping its local offset because worldPositionStays is false, and plays it
	    /// again.
	    /// </summary>
	    [SerializeField]
	    private UnscaledTimeParticle particleEmitter;
	    /// <summary>
	    /// Seconds a stage stays on screen before FillNext moves on. It is also FillNext's fallback
	    /// when it receives a delay of 0, and the hold time of the unlock banner.
	    /// </summary>
	    [SerializeField]
	    private float waitForSeconds = 2;
	    /// <summary>
	    /// Base duration of the counter and bar animations. The loot pop-in intervals and scale
	    /// tweens are derived from it as fractions.
	    /// </summary>
	    [SerializeField]
	    private float animationBaseDuration = 2;
	    
	    [Header("Unlocks"), SerializeField]
	    private Image unlockedModeIcon;
	    [SerializeField]
	    private Text unlockedModeDescription;
	    
	    [Header("Loot"), SerializeField]
	    private ResultLootItemComponent resultLootItemComponent;
		[SerializeField]
		private ResultEvidenceComponent resultEvidenceComponentPrefab;
	    [SerializeField]
	    private RectTransform masteryLoot;
	    [SerializeField]
	    private RectTransform storyLoot;
	    [SerializeField]
	    private RectTransform lootPanel;
	    [SerializeField]
	    private RectTransform evidencePanel;
	    [SerializeField]
	    private RectTransform noEvidencesFoundPanel;

	    [Header("Mastery"), SerializeField]
	    private ImageFillAnimator masteryLevel;
	    [SerializeField]
	    private Text masteryLevelText;
	    [SerializeField]
	    private Text locationTitle;
	    [SerializeField]
	    private TextValueAnimator locationTotalScore;
	    
	    [Header("Chapter"), SerializeField]
	    private Text chapterTitle;
	    [SerializeField]
	    private ImageFillAnimator chapterProgress;	    
	    [SerializeField]
	    private TextValueAnimator completionPercent;

		/// <summary>
		/// The current stage. Each Fill method sets it at its start, and OnPointerClick reads it to
		/// decide which stage to jump to.
		/// </summary>
		private ResultScreenState resultScreenState;

        

	    /// <summary>
	    /// The main camera's blur value, captured in OnEnable before blur is forced on so that
	    /// ReturnToMetagame can put it back.
	    /// </summary>
	    private bool blurStateOriginal;

        #endregion
        protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
		}

        /// <summary>
        /// Hides all five panels first so that only the stage's own panel becomes visible.
        /// Non-story sessions start at the score stage; story sessions open directly on loot. The
        /// blur state is read before it is forced on; otherwise the stored value would always be
        /// true.
        /// </summary>
        protected override void OnEnable()
        {
            HOGAudioManager.Instance.PlayEvent("snapshot:/resultscreen", true);

            base.OnEnable();
            results.gameObject.SetActive(false);
            mastery.gameObject.SetActive(false);
            unlocks.gameObject.SetActive(false);
			chapter.gameObject.SetActive(false);
            loot.gameObject.SetActive(false);
            if (!properties.GameSessionInfo.SessionVO.IsStoryMode)
            {
                FillResults();
            }
            else
            {
                FillLoot();
            }
            blurStateOriginal = GetSceneBlur();
            SetSceneBlur(true);
        }
	    
	    /// <summary>
	    /// Resets every counter text to 0 in its own format before animating. Outside Hangman mode
	    /// it hides the accuracy counter and its label.
	    /// </summary>
	    private void FillResults()
	    {
            HOGAudioManager.Instance.PlayEvent("event:/ingame/result screen/ui_result_screen_slide_in", true);
            
            resultScreenState = ResultScreenState.Score;
	        results.gameObject.SetActive(true);
	        masteryResults.gameObject.SetActive(false);
	        storyResults.gameObject.SetActive(false);
	        accuracyBonusScore.gameObject.SetActive(properties.GameSessionInfo.SessionVO.HOGGameModeType == HOGGameModeType.Hangman);
	        accuracyBonusScoreLabel.gameObject.SetActive(properties.GameSessionInfo.SessionVO.HOGGameModeType == HOGGameModeType.Hangman);
	        objectPointsScore.Text.text = 0.ToString(objectPointsScore.Format);
	        accuracyBonusScore.Text.text = 0.ToString(accuracyBonusScore.Format);
	        storyTotalScore.Text.text = 0.ToString(storyTotalScore.Format);
	        masteryTotalScore.Text.text = 0.ToString(masteryTotalScore.Format);
	        timeBonusScore.Text.text = 0.ToString(timeBonusScore.Format);
	        objectPointsScore.Duration = animationBaseDuration;
	        timeBonusScore.Duration = animationBaseDuration;
	        masteryTotalScore.Duration = animationBaseDuration;
	        storyTotalScore.Duration = animationBaseDuration;
	        if (properties.GameSessionInfo.SessionVO.IsStoryMode)
	        {
	            storyResults.gameObject.SetActive(true);
	            storyTotalScore.SetValue(properties.GameSessionInfo.ScoreBreakdownVO.TotalScore);
	            storyTotalScore.CompleteAnimation = () =>
	            {
	                storyTotalScore.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
	            };
                StartCoroutine(FillNext(FillMastery, waitForSeconds + animationBaseDuration));
	        }
	        else
	        {
	            masteryResults.gameObject.SetActive(true);
	            // The counters are chained: each CompleteAnimation callback wires up and starts
	            // the next counter. Pick score, time bonus, the Hangman-only accuracy bonus and
	            // the total therefore play one after another. Each callback is assigned before the
	            // SetValue call that starts its counter.
	            objectPointsScore.CompleteAnimation = () =>
	            { 
                    objectPointsScore.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
	                particleEmitter.transform.SetParent(objectPointsScore.transform, false);
	                particleEmitter.Play();
    	            timeBonusScore.CompleteAnimation = () =>
	                { 
                        timeBonusScore.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                        particleEmitter.transform.SetParent(timeBonusScore.transform, false);
	                    particleEmitter.Play();
                        if (properties.GameSessionInfo.SessionVO.HOGGameModeType == HOGGameModeType.Hangman)
	                    {
	                        accuracyBonusScore.CompleteAnimation = AnimateTotalScore;
	                        accuracyBonusScore.SetValue(properties.GameSessionInfo.ScoreBreakdownVO.BonusScore);
	                    }
	                    else
	                    {
	                        AnimateTotalScore();
	                    }
	                };
	                timeBonusScore.SetValue(properties.GameSessionInfo.ScoreBreakdownVO.TimeScore);
	            };
                objectPointsScore.SetValue(properties.GameSessionInfo.ScoreBreakdownVO.PickScore);
                HOGAudioManager.Instance.PlayEvent("event:/ingame/result screen/ui_result_small_slide_in", true);
                // The delay reserves one animationBaseDuration per chained counter plus the hold
                // time. With the defaults of 2 and 2, that is 2 + 2*3 = 8 seconds normally and 2 +
                // 2*4 = 10 seconds in Hangman.
                StartCoroutine(FillNext(FillMastery, waitForSeconds + animationBaseDuration * (properties.GameSessionInfo.SessionVO.HOGGameModeType == HOGGameModeType.Hangman ? 4 : 3)));
            }
	    }

        /// <summary>
        /// Last link of the score chain. In Hangman it runs as the accuracy counter's completion;
        /// otherwise it is called directly. The activeInHierarchy check limits the accuracy punch
        /// and particles to Hangman, the only mode where FillResults left that counter active.
        /// </summary>
        private void AnimateTotalScore()
	    {
            if (accuracyBonusScore.gameObject.activeInHierarchy)
	        {
	            accuracyBonusScore.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                particleEmitter.transform.SetParent(accuracyBonusScore.transform, false);
                particleEmitter.Play();
            }	        
	        masteryTotalScore.CompleteAnimation = () =>
	        {
	            masteryTotalScore.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                particleEmitter.transform.SetParent(masteryTotalScore.transform, false);
                particleEmitter.Play();
            };
	        masteryTotalScore.SetValue(properties.GameSessionInfo.ScoreBreakdownVO.TotalScore);
	    }

	    /// <summary>
	    /// Picks a game mode unlocked by a mastery milestone crossed this session: PreviousScore is
	    /// below the milestone score and the current inventory value is at or above it. If several
	    /// are crossed, the last one in list order wins. Example: milestones at 100 (mode A) and
	    /// 300 (mode B), with old score 50 and new score 350: both qualify and B is shown. The
	    /// method always continues into FillLoot, so the banner plays over the loot panel.
	    /// </summary>
	    private void FillUnlocks()
	    {
	        var type = HOGGameModeType.None;
	        resultScreenState = ResultScreenState.Unlocks;
	        Location location;
	        if (ModelManager.Instance.ItemDatabase.TryGetItemById(properties.GameSessionInfo.SessionVO.LocationItemId, out location))
	        {
	            var newScore = ModelManager.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory);
	            var oldScore = properties.GameSessionInfo.PreviousScore;
	            var list = location.MasteryMilestones.Items;
	            for (int i = 0; i < list.Count; i++)
	            {
	                if (oldScore < list[i].Score && newScore >= list[i].Score && list[i].HOGGameModeType != HOGGameModeType.None)
	                {
	                    type = list[i].HOGGameModeType;
	                }	                
	            }
	        }

	        if (type != HOGGameModeType.None)
	        {
	            unlocks.gameObject.SetActive(true);
	            // Slide-in: the panel's current world position is stored as the target and the
	            // panel is moved down by its own height in local space. It is then tweened back
	            // with OutExpo, held for waitForSeconds and hidden again.
	            var newPosition = unlocks.transform.position;
	            var height = unlocks.GetComponent<RectTransform>().rect.height;
	            unlocks.transform.localPosition = new Vector3(unlocks.transform.localPosition.x, unlocks.transform.localPosition.y - height, unlocks.transform.localPosition.z);
	            var mySequence = DOTween.Sequence();
	            mySequence.Append(unlocks.transform.DOMove(newPosition, animationBaseDuration).SetEase(Ease.OutExpo));
	            mySequence.AppendInterval(waitForSeconds);
	            mySequence.AppendCallback(() =>
	            {
	                unlocks.gameObject.SetActive(false);
	            });

                SpriteProviderUtils.LoadSprite(unlockedModeIcon, type.GetSpriteName());
	            unlockedModeDescription.text = Localization.GetLocaText("unlock.mode.description",
	                new[] { new KeyValuePair<string, string>("%modename%", Localization.GetLocaText(type.GetLocaId())) });
	        }
	        else
	        {
	            unlocks.gameObject.SetActive(false);
	        }
            FillLoot();
	    }
	    
	    /// <summary>
	    /// CalculateMasteryLevel returns a float whose integer part is the level label and whose
	    /// fraction is the bar fill; it is computed for both the previous and the current location
	    /// score. Without a matching location no bar animation runs and no next stage is scheduled,
	    /// so only a click moves on.
	    /// </summary>
	    private void FillMastery()
	    {
            resultScreenState = ResultScreenState.Mastery;
	        results.gameObject.SetActive(false);
	        mastery.gameObject.SetActive(true);
	        locationTotalScore.Text.text = 0.ToString(locationTotalScore.Format);
	        Location location;
            if (ModelManager.Instance.ItemDatabase.TryGetItemById(properties.GameSessionInfo.SessionVO.LocationItemId, out location))
	        {
                var score = ModelManager.Instance.Player.GetItemValue(location.Id, PlayerInventoryType.Inventory);
	            float level = location.CalculateMasteryLevel(score);
	            float oldLevel = location.CalculateMasteryLevel(properties.GameSessionInfo.PreviousScore);
                locationTotalScore.gameObject.SetActive(true);
	            locationTotalScore.Text.text = properties.GameSessionInfo.ScoreBreakdownVO.TotalScore.ToString(locationTotalScore.Format);
	            locationTotalScore.Duration = animationBaseDuration;
                HOGAudioManager.Instance.PlayEvent("event:/ingame/result screen/ui_result_mastery_up", false);
	            // On a level-up the bar plays in two halves of animationBaseDuration. First it
	            // fills from the old fraction to full under the old label, then resets to empty
	            // under the new label and fills to the new fraction. Example: going from 2.4 to
	            // 3.7 shows "2" filling from 0.4 to 1, then "3" filling from 0 to 0.7. Only one
	            // wrap is shown, so going from 1.5 to 4.2 jumps straight from "1" to "4".
	            if (Mathf.FloorToInt(level) > Mathf.FloorToInt(oldLevel))
	            {
	                masteryLevelText.text = Mathf.FloorToInt(oldLevel).ToString();
                    masteryLevel.Duration = animationBaseDuration / 2;
	                masteryLevel.Image.fillAmount = 0;
	                masteryLevel.SetValue(1, oldLevel - (int)oldLevel);
                    masteryLevel.CompleteAnimation = () =>
	                {
	                    masteryLevel.Image.fillAmount = 0;
	                    // Cleared before the second fill starts, then replaced afterwards by the
	                    // callback that stops the mastery_up sound started above.
	                    masteryLevel.CompleteAnimation = null;
	                    masteryLevelText.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                        particleEmitter.transform.SetParent(masteryLevelText.transform, false);
                        particleEmitter.Play();
                        masteryLevelText.text = Mathf.FloorToInt(level).ToString();
                        masteryLevel.SetValue(level - (int)level, 0);
                        HOGAudioManager.Instance.PlayEvent("event:/ingame/result screen/ui_result_mastery_level_up", true);
                        masteryLevel.CompleteAnimation = () =>
	                    {
                            HOGAudioManager.Instance.StopEvent("event:/ingame/result screen/ui_result_mastery_up", false);
	                    };
	                };
	            }
	            else
	            {
	                // Same level: a single fill from the old fraction to the new one. For example,
	                // going from 2.4 to 2.8 fills from 0.4 to 0.8 under the label "2".
	                masteryLevel.Image.fillAmount = 0;
                    masteryLevel.Duration = animationBaseDuration;
                    masteryLevelText.text = Mathf.FloorToInt(level).ToString();
	                masteryLevel.SetValue(level - (int)level, oldLevel - (int)oldLevel);
	                masteryLevel.CompleteAnimation = () =>
	                {
	                    HOGAudioManager.Instance.StopEvent("event:/ingame/result screen/ui_result_mastery_up", false);
	                };
	            }
                // The unlock stage is scheduled twice the hold time later (4 seconds with the
                // default), regardless of how long the bar animation takes.
                StartCoroutine(FillNext(FillUnlocks, waitForSeconds*2));
                locationTitle.text = Localization.GetLocaText(location.GetLocaKey());
            }
	    }

	    /// <summary>
	    /// Loot stage, which is also the whole screen for story sessions. Story mode shows the
	    /// chapter panel, one evidence icon per hint (or the no-evidence panel when there are none)
	    /// and the chapter progress bar. Other modes show one icon labelled x1 for each loot entry
	    /// reported by QuestManager.
	    /// </summary>
	    private void FillLoot()
	    {
            resultScreenState = ResultScreenState.Loot;
            UIManager.Instance.ShowPanel("PanelResources");
	        loot.gameObject.SetActive(true);
            noEvidencesFoundPanel.gameObject.SetActive(false);
	        if (properties.GameSessionInfo.SessionVO.IsStoryMode)
	        {
                mastery.gameObject.SetActive(false);
		        chapter.gameObject.SetActive(true);
	            var hints = properties.GameSessionInfo.SessionVO.hints;
  
		        masteryLoot.gameObject.SetActive(false);
		        storyLoot.gameObject.SetActive(hints.Count > 0);
		        noEvidencesFoundPanel.gameObject.SetActive(hints.Count == 0);
                evidencePanel.ClearListContent();
                var mySequence = DOTween.Sequence();				
				// Items are created hidden at 1.5 scale and revealed by one sequence. For item k
				// it appends an interval of k * animationBaseDuration / 8, then activation, then a
				// shrink to scale 1 over a quarter of the base duration. With a base of 2, items
				// start at 0, 0.75 and 1.75 seconds, so the gaps grow with the index. The lambda
				// captures the loop-local variable, so each callback activates its own item.
				for (int index = 0; index < hints.Count; index++)
				{
					var evidence = Instantiate(resultEvidenceComponentPrefab); 
                    evidence.Image.sprite = hints[index].sprite;
                    evidence.transform.SetParent(evidencePanel, false);
                    evidence.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    evidence.gameObject.SetActive(false);

                    mySequence.AppendInterval(index * animationBaseDuration / 8);
				    mySequence.AppendCallback(() =>
				    {
				        evidence.gameObject.SetActive(true);
				    });
                    mySequence.Append(evidence.transform.DOScale(new Vector3(1f, 1f, 1f), animationBaseDuration / 4).SetEase(Ease.InBack));
				}

                Chapter chapterItem;
				if (ModelManager.Instance.ItemDatabase.TryGetItemById(properties.GameSessionInfo.SessionVO.ChapterItemId, out chapterItem))
				{
					chapterTitle.text = Localization.GetLocaText(chapterItem.GetLocaId());
					var score = ModelManager.Instance.Player.GetItemValue(chapterItem.Id, PlayerInventoryType.Inventory);
					// The player's inventory value for the chapter is read as the number of
					// completed story beats. The bar animates from one beat less to the current
					// count, clamped at 0. Example: with 8 beats and a value of 3, it goes from
					// 0.25 to 0.375 and the percent from 25 to 37.5. A value of 0 gives a start of
					// -0.125, which is clamped to 0.
					var progressValueTo = (float)score / chapterItem.StoryBeatCount;
					var progressValueFrom = (float)(score - 1) / chapterItem.StoryBeatCount;
                    if (progressValueFrom < 0)
                    {
                        progressValueFrom = 0; 
                    }
				    completionPercent.Duration = animationBaseDuration;
                    chapterProgress.Duration = animationBaseDuration;
                    completionPercent.SetValue(progressValueTo * 100f, progressValueFrom * 100f);
				    chapterProgress.SetValue(progressValueTo, progressValueFrom);
				}
	        }
	        else
	        {
                var lootsFound = QuestManager.Instance.GetLootsFound();
	            masteryLoot.gameObject.SetActive(lootsFound.Count > 0);
	            storyLoot.gameObject.SetActive(false);
                lootPanel.ClearListContent();
                var mySequence = DOTween.Sequence();	            
				// The same staggered pop-in as the evidence list above, applied to the loot icons.
				for (int index = 0; index < lootsFound.Count; index++)
				{
				    var lootItemComponent = Instantiate(resultLootItemComponent); 
				    lootItemComponent.Text.text = string.Format("x{0:0}", 1);
				    lootItemComponent.transform.SetParent(lootPanel.transform, false);
                    SpriteProviderUtils.LoadSprite(lootItemComponent.Image, lootsFound[index].GetSpriteName());
                    lootItemComponent.transform.localScale = new Vector3(1.5f, 1.5f ,1.5f);
                    lootItemComponent.gameObject.SetActive(false);
                    
                    mySequence.AppendInterval(index * animationBaseDuration / 8);
				    mySequence.AppendCallback(() =>
				    {
				        lootItemComponent.gameObject.SetActive(true);
				    });
                    mySequence.Append(lootItemComponent.transform.DOScale(new Vector3(1f, 1f, 1f), animationBaseDuration / 4).SetEase(Ease.InBack));
				}
           }
	    }

	    /// <summary>
	    /// Waits in scaled game time (Unity's WaitForSeconds) for the given delay, or for
	    /// waitForSeconds when the delay is 0, then runs the next stage. OnPointerClick cancels a
	    /// pending wait with StopAllCoroutines before jumping ahead.
	    /// </summary>
	    private IEnumerator FillNext(Action action, float delay = 0)
	    {
            yield return new WaitForSeconds(delay == 0 ? waitForSeconds : delay);
	        action();
	    }

		/// <summary>
		/// Stops the result-screen audio snapshot, closes the dialog, dispatches the main-menu
		/// signal and restores the blur value captured in OnEnable.
		/// </summary>
		public void ReturnToMetagame()
        {
            HOGAudioManager.Instance.StopEvent("snapshot:/resultscreen", false);
            Close();
			Signals.Get<ReturnToMainMenuSignal>().Dispatch();
		    SetSceneBlur(blurStateOriginal);
		}

	    /// <summary>
	    /// Blur is controlled through the GraphicsConfig component on the main camera. With no main
	    /// camera or no such component, SetSceneBlur does nothing and GetSceneBlur returns false.
	    /// </summary>
	    private void SetSceneBlur(bool newState)
	    {
            if (Camera.main == null)
            {
                return;
            }
            GraphicsConfig graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
            if (graphicsConfig != null)
            {
                graphicsConfig.Blur = newState;
            }
	        
	    }

	    private bool GetSceneBlur()
	    {
            if (Camera.main == null)
            {
                return false;
            }
            GraphicsConfig graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
	        if (graphicsConfig != null)
            {
                return graphicsConfig.Blur;
            }
	        return false;
	    }

	    /// <summary>
	    /// A click first completes every running DOTween tween (CompleteAll is global, not limited
	    /// to this dialog) and cancels pending FillNext waits, then starts the stage after the
	    /// current one. On the loot stage it only hides the unlock banner.
	    /// </summary>
	    public void OnPointerClick(PointerEventData eventData)
	    {
	        if (resultScreenState > 0)
	        {
                DOTween.CompleteAll();
	            StopAllCoroutines();
	            switch (resultScreenState)
	            {
	                case ResultScreenState.Score:
	                    FillMastery();
	                    break;
	                case ResultScreenState.Mastery:
	                    FillUnlocks();
	                    break;
                    case ResultScreenState.Unlocks:
                        FillLoot();
                        break;
                    case ResultScreenState.Loot:
                        unlocks.gameObject.SetActive(false);
                        break;
                }
	        }
	    }
    }
}

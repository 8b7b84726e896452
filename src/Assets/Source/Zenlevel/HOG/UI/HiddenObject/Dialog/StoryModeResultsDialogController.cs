/*
 * Shows the end-of-session results for story mode in two timed phases. When properties arrive, the
 * chapter and location items named by the session are looked up and the continue button is hidden.
 * Enabling the dialog starts the score phase, which animates the session's score and advances the
 * location mastery slider and level label. After the score animation time plus three seconds, the
 * panels cross-fade and the chapter phase runs, growing the chapter progress slider and popping in
 * each evidence image. The continue button appears only when the chapter slider finishes, and
 * ReturnToMetagame closes the dialog and signals a return to the main menu.
 */
using System;
using System.Linq;
using Zenlevel.HOG;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Utils = Zenlevel.HOG.Utils;
using Sequence = DG.Tweening.Sequence;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Messaging;

namespace Assets.Source.Zenlevel.HOG.UI.HiddenObject.Dialog
{
    [Serializable]
    public class StoryModeResultsDialogProperties : DialogProperties
    {
        public GameSessionInfo GameSessionInfo;

        public StoryModeResultsDialogProperties() : base(false) { }
    }

    public class StoryModeResultsDialogController : ADialogScreenController<StoryModeResultsDialogProperties>
    {
        [SerializeField]
        private CanvasGroup scorePanel;
        [SerializeField]
        private CanvasGroup chapterPanel;
        [SerializeField]
        private SliderValueAnimator mastrySlider;
        [SerializeField]
        private TextValueAnimator masteryLevel;
        [SerializeField]
        private TextValueAnimator scoreText;
        [SerializeField]
        private SliderValueAnimator chapterSlider;
        [SerializeField]
        private TextValueAnimator chapterLevel;
        [SerializeField]
        private RectTransform evidences;
        [SerializeField]
        private Button continueButton;
        [SerializeField]
        private Image evidencePrefab;
        
        /// <summary>
        /// SetupScore and SetupChapter dereference both of these, so properties must be set before
        /// OnEnable runs.
        /// </summary>
        private Chapter chapter;
        private Location location;

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();

            ModelManager.Instance.ItemDatabase.TryGetItemById<Chapter>(properties.GameSessionInfo.SessionVO.ChapterItemId, out chapter);
            ModelManager.Instance.ItemDatabase.TryGetItemById<Location>(properties.GameSessionInfo.SessionVO.LocationItemId, out location);

            continueButton.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            SetupScore();
        }

        private void SetupScore()
        {
            scorePanel.gameObject.SetActive(true);
            chapterPanel.gameObject.SetActive(false);
            
            long mastery = ModelManager.Instance.Player.GetItemValue(location.Id);
            // The player's value for the chapter item is treated as the number of story beats
            // reached, so the beat just earned sits at index chapterScore - 1. If no beat is found
            // there, the score falls back to 0.
            int chapterScore = (int)ModelManager.Instance.Player.GetItemValue(chapter.Id);

            StoryBeat levelBeat;
            chapter.TryGetStoryBeatConfigByIndex(chapterScore - 1, out levelBeat);
            var score = levelBeat!= null ? levelBeat.Score : 0;
            scoreText.Text.text = score.ToString(scoreText.Format);

            float level = location.CalculateMasteryLevel(mastery);
            // lastLevel is the mastery level before this session's score was added, computed from
            // the same total minus score.
            float lastLevel = location.CalculateMasteryLevel(mastery - score);
            
            // The slider shows only the fractional progress within a level and the label shows the
            // whole level, so a level of 2.7 shows 0.7 and 2.
            mastrySlider.Slider.value = lastLevel - (int)lastLevel;
            masteryLevel.Text.text = Mathf.Floor(lastLevel).ToString();
            masteryLevel.Duration = 0;

            scorePanel.alpha = 1;
            chapterPanel.alpha = 0;

            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                scoreText.SetValue(0, score);

                // Both animations start in this callback with the same duration.
                mastrySlider.Duration = scoreText.Duration;

                float currentSliderValue = level - (int)level;
                float lastSliderValue = lastLevel - (int)lastLevel;

                // When the whole level rises, the bar fills to 1 first instead of running back to
                // the smaller fraction of the new level.
                if (Mathf.Floor(level) > Mathf.Floor(lastLevel))
                {
                    currentSliderValue = 1;
                }

                mastrySlider.SetValue(currentSliderValue, lastSliderValue);

                // Runs when the slider finishes. On a level-up it updates the label, punches its
                // scale and restarts the slider from 0, so 2.7 to 3.2 goes 0.7 to 1, label 2 to 3,
                // then 0 to 0.2. It clears itself after that second run so the level-up is not
                // repeated. Crossing several levels, such as 2.7 to 4.1, still fills the bar once
                // and jumps the label from 2 to 4.
                mastrySlider.CompleteAnimation = () =>
                {
                    masteryLevel.SetValue(Mathf.Floor(level), Mathf.Floor(lastLevel));

                    if(Mathf.Floor(level) > Mathf.Floor(lastLevel))
                    {
                        masteryLevel.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.5f);
                        mastrySlider.SetValue(level - (int)level, 0);
                        mastrySlider.CompleteAnimation = null;
                    }
                };
            });

            // Waits for the score animation plus three seconds before switching to the chapter
            // phase.
            sequence.AppendInterval(scoreText.Duration + 3);

            sequence.AppendCallback(() =>
            {
                // SetupChapter runs right after these fades start and switches the active panel at
                // once.
                scorePanel.DOFade(0, 0.5f);
                chapterPanel.DOFade(1, 0.5f);

                SetupChapter();
            });

        }

        public void SetupChapter()
        {
            scorePanel.gameObject.SetActive(false);
            chapterPanel.gameObject.SetActive(true);

            long chapterScore = ModelManager.Instance.Player.GetItemValue(chapter.Id);

            // The ratios assume this session added exactly one story beat: with 3 of 10 beats
            // reached, the slider moves from 0.2 to 0.3 and the label from 20 to 30.
            float currentRatio = (float)chapterScore / chapter.StoryBeatCount;
            float lastRatio = (float)(chapterScore - 1) / chapter.StoryBeatCount;

            Sequence sequence = DOTween.Sequence();

            // Each hint from the session gets an evidence image that starts transparent at 1.5
            // scale. Append followed by Join queues its shrink and fade-in as one 0.5 s step, so
            // the images appear one after another.
            evidences.PopulateList(properties.GameSessionInfo.SessionVO.hints, evidencePrefab, (ui, vo) =>
            {
                ui.sprite = vo.sprite;
                ui.color = new Color(1, 1, 1, 0);
                ui.transform.localScale = new Vector3(1.5f, 1.5f, 1);

                sequence.Append(
                ui.transform.DOScale(1, 0.5f));

                sequence.Join(
                    ui.DOFade(1, 0.5f)
                );

            }, true);

            chapterLevel.SetValue((int)(currentRatio * 100), (int)(lastRatio * 100));
            chapterSlider.SetValue(currentRatio, lastRatio);
            // The continue button becomes usable only once the chapter slider finishes.
            chapterSlider.CompleteAnimation = () =>
            {
                continueButton.gameObject.SetActive(true);
            };
        }

        public void ReturnToMetagame()
        {
            Close();

            Signals.Get<ReturnToMainMenuSignal>().Dispatch();
        }
    }
}

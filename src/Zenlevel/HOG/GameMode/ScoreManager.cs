/*
 * Tracks the score and combo for a running game mode by listening to global signals. A found
 * object earns the base score times the combo and boost multipliers and raises the combo by one
 * step. A wrong tap, an empty tap or the end of the mode sets the combo to zero. Update lowers the
 * combo one step whenever its timer, measured in elapsed game time, runs out. Score totals build
 * up in a breakdown that goes out through ScoreUpdatedSignal, combo changes go out through
 * UpdateCombo, and story-mode sessions skip scoring.
 */
using System.Collections;
using System.Collections.Generic;
using Zenlevel.HOG.Config;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using UnityEngine;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.GameSession;

namespace Zenlevel.HOG.GameMode
{
    public class ScoreManager : ASingleton<ScoreManager>
    {
        /// <summary>
        /// Current combo step, ranging from 0 (no combo) to MaxComboChain; values from 1 up read
        /// ComboSteps[comboSize - 1].
        /// </summary>
        private int comboSize = 0;
        /// <summary>
        /// Absolute elapsed game time at which Update lowers the combo by one step.
        /// </summary>
        private float comboTimer = 0;
        private bool gameRunning = true;
        /// <summary>
        /// Set false at mode start for story mode or when there is no session, which stops combo
        /// decay, combo scoring and boosters.
        /// </summary>
        private bool isComboActive = true;
        private ScoreEventVO lastScoreEventVO;
        private ScoreBreakdownVO scoreBreakdownVo = new ScoreBreakdownVO();

        /// <summary>
        /// Booster definitions loaded from the item database on the first mode start that finds
        /// this list empty, then reused.
        /// </summary>
        private List<Booster> boosters = new List<Booster>();
        /// <summary>
        /// Scales every combo step duration; 1 means the SlowComboDrain booster is not active.
        /// </summary>
        private float slowDrainBoostMultiplier = 1f;
        /// <summary>
        /// Applied only while the combo sits exactly at MaxComboChain; 1 means no MaxComboBonus.
        /// </summary>
        private float scoreBonusBoostMultiplier = 1f;

        /// <summary>
        /// Combo timing runs on TimerManager's game time, unlike the booster coroutine, which waits
        /// in real time.
        /// </summary>
        private float elapsedGameTime
        {
            get
            {
                return TimerManager.ElapsedGameTime;
            }
        }

        /// <summary>
        /// Created on first read with the current combo size and max chain; after that,
        /// UpdateLastScoreEventVO refreshes the same instance.
        /// </summary>
        public ScoreEventVO LastScoreEventVO
        {
            get
            {
                if (lastScoreEventVO == null)
                {
                    lastScoreEventVO = new ScoreEventVO();
                    lastScoreEventVO.ComboSize = comboSize;
                    lastScoreEventVO.MaxComboChain = ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain;
                }

                return lastScoreEventVO;
            }
        }

        /// <summary>
        /// Subscribes the six handlers that OnDestroy removes again.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Signals.Get<ObjectFoundSignal>().AddListener(OnObjectFound);
            Signals.Get<WrongObjectTappedSignal>().AddListener(OnWrongObjectTapped);
            Signals.Get<NothingTappedSignal>().AddListener(OnNothingTapped);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().AddListener(OnGameModeEnded);
            Signals.Get<ScoreAddedSignal>().AddListener(OnScoreAdded);
        }

        protected void OnDestroy()
        {
            Signals.Get<ObjectFoundSignal>().RemoveListener(OnObjectFound);
            Signals.Get<WrongObjectTappedSignal>().RemoveListener(OnWrongObjectTapped);
            Signals.Get<NothingTappedSignal>().RemoveListener(OnNothingTapped);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<GameModeEndedSignal>().RemoveListener(OnGameModeEnded);
            Signals.Get<ScoreAddedSignal>().RemoveListener(OnScoreAdded);
        }

        /// <summary>
        /// Starts each mode with combo and breakdown cleared and with both multipliers back at 1,
        /// because values from the previous mode otherwise persist on this singleton.
        /// </summary>
        private void OnGameModeStarted(GameModeType arg1, IGameModeStartupData arg2)
        {
            ResetScore();
            isComboActive = ASingleton<GameSessionController>.Instance.GameSessionInfo != null && !ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.IsStoryMode;

            // If the database returns no boosters, the lookup repeats on every start.
            if(boosters.Count == 0)
            {
                boosters = ASingleton<ModelManager>.Instance.ItemDatabase.GetAllItemsOfType<Booster>(ItemType.Booster);
            }

            scoreBonusBoostMultiplier = 1f;
            slowDrainBoostMultiplier = 1f;
            if (isComboActive)
            {
                StartCoroutine(ApplyBoosters());
            }
            gameRunning = true;
        }

        /// <summary>
        /// Waits one frame before reading the session's booster flags. Each flag is tested on its
        /// own, so any mix of the three can apply, and a flag without a matching cached Booster is
        /// ignored without a dispatch.
        /// </summary>
        private IEnumerator ApplyBoosters()
        {
            yield return null;
            if((ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.ActiveBoosters & BoosterType.MaxComboBonus) == BoosterType.MaxComboBonus)
            {
                Booster booster = boosters.Find(e => e.BoosterType == BoosterType.MaxComboBonus);
                if (booster != null)
                {
                    scoreBonusBoostMultiplier = booster.Multiplier;
                    Signals.Get<ApplyBoosterEvent>().Dispatch(booster);
                }
            }

            if ((ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.ActiveBoosters & BoosterType.SlowComboDrain) == BoosterType.SlowComboDrain)
            {
                Booster booster = boosters.Find(e => e.BoosterType == BoosterType.SlowComboDrain);
                if (booster != null)
                {
                    slowDrainBoostMultiplier = booster.Multiplier;
                    Signals.Get<ApplyBoosterEvent>().Dispatch(booster);
                }
            }

            if ((ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.ActiveBoosters & BoosterType.MaxComboStart) == BoosterType.MaxComboStart)
            {
                Booster booster = boosters.Find(e => e.BoosterType == BoosterType.MaxComboStart);
                if (booster != null)
                {
                    Signals.Get<ApplyBoosterEvent>().Dispatch(booster);
                    // MaxComboStart waits 1.5 s of real time and then adds one step every 0.25 s
                    // until the maximum is reached; for a max chain of 5 starting from 0 this
                    // takes 1.5 + 5 × 0.25 = 2.75 s. If the combo is reset during the loop, the
                    // loop keeps raising it.
                    yield return new WaitForSecondsRealtime(1.5f);
                    while (comboSize < ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain)
                    {
                        yield return new WaitForSecondsRealtime(0.25f);
                        IncreaseCombo();
                    }
                }
            }
        }

        /// <summary>
        /// A tap on empty space counts as a wrong tap.
        /// </summary>
        private void OnNothingTapped(Vector3 point)
        {
            OnWrongObjectTapped(null);
        }

        /// <summary>
        /// Stops decay in Update and then resets the combo, which dispatches ComboLostSignal.
        /// </summary>
        private void OnGameModeEnded(GameModeType type, GameModeEndedVO endVo)
        {
            gameRunning = false;
            OnWrongObjectTapped(null);
        }

        /// <summary>
        /// Lowers the combo one step per expiry and restarts the timer from the current time, so at
        /// most one step is lost per frame. Example: at size 3, once the timer passes, size becomes
        /// 2 and the timer is set to now + ComboSteps[1].Duration × slowDrain. Dropping from 1 to 0
        /// gives a duration of 0, after which Update returns early.
        /// </summary>
        protected void Update()
        {
            if (!isComboActive || comboSize <= 0 || !gameRunning)
            {
                return;
            }
            if (comboTimer < elapsedGameTime)
            {
                comboSize--;
                float duration = GetComboDuration();
                comboTimer = elapsedGameTime + duration;
                UpdateLastScoreEventVO();

                ComboEventVO cVo = new ComboEventVO();
                cVo.BoostMultiplier = GetBoostMultiplier();
                cVo.ComboSize = comboSize;
                cVo.Multiplier = GetComboMultiplier();
                cVo.Duration = duration;
                cVo.ComboEventType = ComboEventType.Decrease;

                Signals.Get<UpdateCombo>().Dispatch(cVo);
            }
        }

        /// <summary>
        /// Replaces the breakdown with a new object instead of zeroing it, so any holder of the old
        /// reference keeps the old totals.
        /// </summary>
        public void ResetScore()
        {
            comboSize = 0;
            comboTimer = 0;
            scoreBreakdownVo = new ScoreBreakdownVO();
        }

        /// <summary>
        /// Adds externally reported score to its category and to the total; a ScoreType outside the
        /// three cases raises only TotalScore. The update is dispatched with a null object.
        /// </summary>
        private void OnScoreAdded(long score, ScoreType scoreType)
        {
            if (ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO != null && ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.IsStoryMode)
            {
                return;
            }

            switch (scoreType)
            {
                case ScoreType.Pick:
                    scoreBreakdownVo.PickScore += score;
                    break;

                case ScoreType.Bonus:
                    scoreBreakdownVo.BonusScore += score;
                    break;

                case ScoreType.Time:
                    scoreBreakdownVo.TimeScore += score;
                    break;
            }
            scoreBreakdownVo.TotalScore += score;

            Signals.Get<ScoreUpdatedSignal>().Dispatch(null, score, scoreBreakdownVo);
        }

        /// <summary>
        /// Below the maximum, the combo rises one step. UpdateLastScoreEventVO runs before the
        /// increment, so it records ComboSteps[old size], which is the step the new size uses. At
        /// the maximum, the size stays the same, only the timer restarts, and a Refresh event goes
        /// out; for example, at max 5 the timer becomes now + ComboSteps[4].Duration × slowDrain.
        /// </summary>
        private void IncreaseCombo()
        {
            if (comboSize < ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain)
            {
                UpdateLastScoreEventVO();
                comboSize++;
                float duration = GetComboDuration();
                comboTimer = elapsedGameTime + duration;

                ComboEventVO cVo = new ComboEventVO();
                cVo.BoostMultiplier = GetBoostMultiplier();
                cVo.ComboSize = comboSize;
                cVo.Multiplier = GetComboMultiplier();
                cVo.Duration = duration;
                cVo.ComboEventType = ComboEventType.Increase;

                Signals.Get<UpdateCombo>().Dispatch(cVo);
            }
            else
            {
                float duration = GetComboDuration();
                comboTimer = elapsedGameTime + duration;

                ComboEventVO cVo = new ComboEventVO();
                cVo.BoostMultiplier = GetBoostMultiplier();
                cVo.ComboSize = comboSize;
                cVo.Multiplier = GetComboMultiplier();
                cVo.Duration = duration;
                cVo.ComboEventType = ComboEventType.Refresh;

                Signals.Get<UpdateCombo>().Dispatch(cVo);
            }
        }

        /// <summary>
        /// The grab sound plays even in story mode, with the multiplier in effect before this find.
        /// The score uses the pre-increase combo and is truncated by the cast to long; for example,
        /// a base of 100 at size 2 with ComboSteps[1].Multiplier 1.5 gives 150. With the combo
        /// inactive, the breakdown stays unchanged and the unmultiplied base value is dispatched.
        /// </summary>
        private void OnObjectFound(HiddenObject foundObject)
        {
            ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/grab", true, new KeyValuePair<string, float>("multiplier", GetComboMultiplier()));
            if (ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO != null && ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.IsStoryMode)
            {
                return;
            }

            float scoreValue = ASingleton<ConfigManager>.Instance.ScoreConfig.BaseScoreValue;
            if(isComboActive)
            {
                scoreValue = scoreValue * GetComboMultiplier() * GetBoostMultiplier();
                scoreBreakdownVo.TotalScore += (long)(scoreValue);
                scoreBreakdownVo.PickScore += (long)(scoreValue);
                IncreaseCombo();
            }
            Signals.Get<ScoreUpdatedSignal>().Dispatch(foundObject, (long)scoreValue, scoreBreakdownVo);
        }

        /// <summary>
        /// Returns the current step's duration scaled by the slow-drain booster, or 0 at size 0;
        /// this requires ComboSteps to hold at least MaxComboChain entries.
        /// </summary>
        private float GetComboDuration()
        {
            if (comboSize > 0)
            {
                return ASingleton<ConfigManager>.Instance.ScoreConfig.ComboSteps[comboSize - 1].Duration * slowDrainBoostMultiplier;
            }
            return 0;
        }

        /// <summary>
        /// The bonus booster counts only at exactly the maximum chain, so an object found at max
        /// with a booster of 2 and a step multiplier of 3 on a base of 100 scores 600.
        /// </summary>
        private float GetBoostMultiplier()
        {
            return comboSize == ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain ? scoreBonusBoostMultiplier : 1f;
        }

        /// <summary>
        /// The first line goes through the property so the object is created if needed; later lines
        /// use the field. Indexing ComboSteps[comboSize] needs at least comboSize + 1 entries.
        /// </summary>
        private void UpdateLastScoreEventVO()
        {
            LastScoreEventVO.ComboSize = comboSize;
            lastScoreEventVO.ComboStepConfig = ASingleton<ConfigManager>.Instance.ScoreConfig.ComboSteps[comboSize];
            lastScoreEventVO.ComboTimer = comboTimer;
        }

        /// <summary>
        /// At size 0 this returns the base multiplier, otherwise the multiplier of step comboSize -
        /// 1.
        /// </summary>
        private float GetComboMultiplier()
        {
            return comboSize == 0 ? ASingleton<ConfigManager>.Instance.ScoreConfig.BaseComboMultiplier : ASingleton<ConfigManager>.Instance.ScoreConfig.ComboSteps[comboSize - 1].Multiplier;
        }

        /// <summary>
        /// Ignores its argument, leaves comboTimer untouched (Update skips it while the size is 0),
        /// and dispatches ComboLostSignal even when the combo is already zero.
        /// </summary>
        private void OnWrongObjectTapped(HiddenObject hiddenObject)
        {
            comboSize = 0;
            Signals.Get<ComboLostSignal>().Dispatch();
        }
    }
}

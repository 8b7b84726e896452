/*
 * Runs the combo meter panel by reacting to signals that AddListeners subscribes and
 * RemoveListeners unsubscribes. A combo update animates the bar fill from the previous step to the
 * current one as a fraction of the configured maximum chain, punches the multiplier label and
 * writes its text. A lost combo empties the fill and hides the label. Boosters that arrive through
 * ApplyBoosterEvent are queued until the player starts, then shown one after another in a single
 * DOTween sequence and cleared from the queue. Each game mode start clears leftover booster icons,
 * resets the meter and hides the bar in story mode.
 */
using System.Collections.Generic;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Source.Zenlevel.HOG.UI.Component;
using Zenlevel.HOG.UI.Loading;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Utils = Zenlevel.HOG.Utils;

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// Class controlling the hog combo meter.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ComboMeterPanelController : APanelScreenController
    {
        /// <summary>
        /// ID for getting this panel from the PanelManager.
        /// </summary>
        public const string ID = "COMBO_METER_PANEL";

        /// <summary>
        /// Label shown displaying the combo multiplier.
        /// </summary>
        [SerializeField]
        protected Text comboMultiplier;

        /// <summary>
        /// Image component used to fill actual combo bar.
        /// </summary>
        [SerializeField]
        protected ImageFillAnimator comboBarFill;

        /// <summary>
        /// Combo bar on which we animate the boost.
        /// </summary>
        [SerializeField]
        protected RectTransform comboBar;

        /// <summary>
        /// The separator from the combo bar.
        /// </summary>
        [SerializeField]
        protected Image separator;

        /// <summary>
        /// Particle system that is played when a combo breaks.
        /// </summary>
        [SerializeField]
        protected ParticleSystem comboParticleFireworks;
        protected ParticleSystem.EmissionModule comboParticleFireworksEmissionModule;

        private float finishTime;
        private float startTime;

        [SerializeField]
        private int normalComboFontSize = 25;
        [SerializeField]
        private int boostedComboFontSize = 40;

        [SerializeField]
        protected Image boosterPrefab;
        [SerializeField]
        protected RectTransform boostersContainer;

        /// <summary>
        /// Boosters received from ApplyBoosterEvent are held here until OnPlayerStartedGame
        /// animates them and empties the list.
        /// </summary>
        private List<Booster> boosters = new List<Booster>();
        /// <summary>
        /// Resting local position of the multiplier label, taken in Awake. It is restored on enable
        /// and around every punch so that repeated punches cannot leave the label displaced.
        /// </summary>
        private Vector3 originalPosition;
        /// <summary>
        /// Scales the punch. The offset is endValue * punchIntensity on every axis, so a fuller bar
        /// punches harder.
        /// </summary>
        [SerializeField]
        private float punchIntensity = 20f;

        public override void AddListeners()
        {
            base.AddListeners();
            Signals.Get<UpdateCombo>().AddListener(OnComboRefreshed);
            Signals.Get<ComboLostSignal>().AddListener(OnComboLost);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<ApplyBoosterEvent>().AddListener(OnApplyBooster);
            Signals.Get<PlayerStartedGameSignal>().AddListener(OnPlayerStartedGame);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();
            Signals.Get<UpdateCombo>().RemoveListener(OnComboRefreshed);
            Signals.Get<ComboLostSignal>().RemoveListener(OnComboLost);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<ApplyBoosterEvent>().RemoveListener(OnApplyBooster);
            Signals.Get<PlayerStartedGameSignal>().RemoveListener(OnPlayerStartedGame);
        }

        private void OnPlayerStartedGame()
        {
            Sequence sequence = DOTween.Sequence();

            for (int i = 0; i < boosters.Count; i++)
            {
                // Icons are created and parented at once but kept inactive. Each one appears only
                // when the sequence reaches its callback, so the boosters show one after another
                // rather than together.
                Image boosterImage = Instantiate<Image>(boosterPrefab);
                SpriteProviderUtils.LoadSprite(boosterImage, Utils.GetSpriteName(boosters[i]));
                boosterImage.transform.SetParent(boostersContainer, false);
                boosterImage.gameObject.SetActive(false);

                // The lambda captures this iteration's boosterImage, so each callback shows, and
                // later destroys, its own icon.
                sequence.AppendCallback(() =>
                {
                    boosterImage.transform.localScale = Vector3.zero;
                    boosterImage.gameObject.SetActive(true);
                    comboParticleFireworks.gameObject.SetActive(true);
                    comboParticleFireworks.Simulate(Time.unscaledDeltaTime, withChildren: true, restart: true);
                    comboParticleFireworks.Play(true);
                });
                // Each booster takes one second: 0.25 s to scale in, 0.25 s of pause, then a 0.5 s
                // move. Three boosters therefore run for 3 s.
                sequence.Append(boosterImage.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
                sequence.AppendInterval(0.25f);
                sequence.Append(boosterImage.transform.DOLocalMoveY(boostersContainer.rect.height * 3, 0.5f));
                // Join starts the fade together with the move. The 0.25 s delay plus the 0.25 s
                // fade ends exactly when the 0.5 s move ends, so the icon is invisible when it is
                // destroyed.
                sequence.Join(boosterImage.GetComponent<CanvasGroup>().DOFade(0, 0.25f).SetDelay(0.25f));
                sequence.AppendCallback(() =>
                {
                    Destroy(boosterImage.gameObject);
                });
            }

            // The sequence already holds the icons it needs, so the queue can be emptied now. This
            // stops the same boosters from showing again on a later start.
            boosters.Clear();
        }

        protected override void Awake()
        {
            base.Awake();

            comboParticleFireworksEmissionModule = comboParticleFireworks.emission;
            // Captured before any punch tween can move the label, so it is the true resting
            // position.
            originalPosition = comboMultiplier.transform.localPosition;
        }

        private void OnGameModeStarted(GameModeType gameModeType, IGameModeStartupData gameModeStartupData)
        {
            // Removes icons left from a previous session and zeroes the fill before the bar's
            // visibility is decided.
            Utils.ClearListContent(boostersContainer);
            OnComboLost();
            
            if (ASingleton<GameSessionController>.Instance.GameSessionInfo.SessionVO.IsStoryMode)
            {
                comboBar.gameObject.SetActive(false);
            }
            else
            {
                comboBar.gameObject.SetActive(true);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Moving the panel to the last sibling draws it above the other UI under the same
            // parent.
            transform.SetAsLastSibling();
            Utils.ClearListContent(boostersContainer);
            comboMultiplier.transform.localPosition = originalPosition;
        }

        private void OnApplyBooster(Booster booster)
        {
            boosters.Add(booster);
        }

        private void OnComboRefreshed(ComboEventVO comboEventVo)
        {

            // Stops a fill animation that may still be running, so the new SetValue is not
            // overwritten by an older one.
            comboBarFill.StopAllCoroutines();
            comboMultiplier.gameObject.SetActive(true);

            // A combo size of zero or below hides only the bar. The label was activated just above
            // and stays visible.
            if (comboEventVo.ComboSize <= 0)
            {
                comboBar.gameObject.SetActive(false);
                return;
            }

            comboBar.gameObject.SetActive(true);

            comboBarFill.Duration = comboEventVo.Duration;

            // Example: with MaxComboChain 10 and ComboSize 3, startValue is 0.2 and endValue is
            // 0.3, so the fill animates exactly one step.
            float startValue = (float)(comboEventVo.ComboSize - 1) / (float)ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain;
            float endValue = (float)(comboEventVo.ComboSize) / (float)ASingleton<ConfigManager>.Instance.ScoreConfig.MaxComboChain;

            // Only Increase and Refresh events punch the label. Other event types update only the
            // fill and the text.
            if (comboEventVo.ComboEventType == ComboEventType.Increase ||
                comboEventVo.ComboEventType == ComboEventType.Refresh)
            {

                var comboMultiplierPunchIntensity = Vector3.one * endValue * punchIntensity;
                comboMultiplier.DOKill();
                // Position and scale are reset before the new punches start, so overlapping
                // punches do not build on a displaced transform. With endValue 0.3 and
                // punchIntensity 20, the position punch is (6, 6, 6) and the scale punch is (0.6,
                // 0.6, 0.6).
                comboMultiplier.transform.localPosition = originalPosition;
                comboMultiplier.transform.localScale = Vector3.one;
                comboMultiplier.transform.DOPunchPosition(comboMultiplierPunchIntensity, 0.5f, 10, 1f, false).SetEase(Ease.InExpo);
                comboMultiplier.transform.DOPunchScale(comboMultiplierPunchIntensity / 10f, 0.5f, 10, 1f).SetEase(Ease.InExpo)
                    .OnComplete(()=> {
                        comboMultiplier.transform.localPosition = originalPosition;
                        comboMultiplier.transform.localScale = Vector3.one;
                    });
            }

            comboBarFill.SetValue(startValue, endValue);

            // A boost above 1 switches the label to the larger font. Anything else restores the
            // normal size.
            if (comboEventVo.BoostMultiplier > 1f)
            {
                comboMultiplier.fontSize = boostedComboFontSize;
            }
            else
            {
                comboMultiplier.fontSize = normalComboFontSize;
            }

            // The displayed value is Multiplier times BoostMultiplier, formatted with no decimals.
            // For example, 2 and 1.5 show "x3".
            comboMultiplier.text = string.Format("x{0:0}", comboEventVo.Multiplier * comboEventVo.BoostMultiplier);
        }

        private void OnComboLost()
        {
            // Coroutines are stopped before the fill is zeroed, so a running fill animation cannot
            // fill the bar again afterwards.
            comboBarFill.StopAllCoroutines();
            comboBarFill.Image.fillAmount = 0;
            comboMultiplier.gameObject.SetActive(false);
        }
    }
}

/*
 * Shows on-screen feedback for the hidden-object scene: score popups for correct picks,
 * rate-limited miss markers for wrong or empty taps, and found loot that flies into a slide-out
 * drawer. Handlers are subscribed in AddListeners and removed in RemoveListeners. Each handler
 * makes a prefab instance and pins it to a point by turning a world or screen position into
 * viewport coordinates and setting both anchors to that point. Score and miss popups share
 * scoreContainer, which is cleared before each new popup. Loot animations are wrapped in register
 * and unregister signals keyed by the loot's name.
 */
using System.Linq;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Quests;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class HiddenObjectScorePanelController : APanelScreenController
    {
        [SerializeField]
        protected FloatingScoreComponent scorePrefab;

        [SerializeField]
        protected FloatingLootComponent lootPrefab;

        [SerializeField]
        protected RectTransform lootDrawer;

        [SerializeField]
        protected RectTransform scoreContainer;

        /// <summary>
        /// Read from the config on every access, so a changed config value applies to the next
        /// miss.
        /// </summary>
        private float missCooldown
        {
            get { return ASingleton<ConfigManager>.Instance.UIConfig.MissIndicatorCooldown; }
        }

        protected Camera cam
        {
            get { return Camera.main; }
        }

        /// <summary>
        /// Unscaled time before which new miss markers are ignored; a starting value of zero lets
        /// the first miss through.
        /// </summary>
        private float missTimer = 0f;
        /// <summary>
        /// Resting drawer position taken in Awake; the drawer slides left from here and returns
        /// here after each loot.
        /// </summary>
        private Vector3 drawerClosedPosition;

        public override void AddListeners()
        {
            base.AddListeners();

            Signals.Get<ScoreUpdatedSignal>().AddListener(OnScoreUpdate);
            Signals.Get<LootFoundSignal>().AddListener(OnLootFound);
            Signals.Get<GameModeStartedSignal>().AddListener(OnGameModeStarted);
            Signals.Get<WrongObjectTappedSignal>().AddListener(OnWrongObjectTapped);
            Signals.Get<NothingTappedSignal>().AddListener(OnNothingTapped);
        }

        public override void RemoveListeners()
        {
            base.RemoveListeners();

            Signals.Get<ScoreUpdatedSignal>().RemoveListener(OnScoreUpdate);
            Signals.Get<LootFoundSignal>().RemoveListener(OnLootFound);
            Signals.Get<GameModeStartedSignal>().RemoveListener(OnGameModeStarted);
            Signals.Get<WrongObjectTappedSignal>().RemoveListener(OnWrongObjectTapped);
            Signals.Get<NothingTappedSignal>().RemoveListener(OnNothingTapped);
        }

        private void OnWrongObjectTapped(HiddenObject hiddenObject)
        {
            if (hiddenObject == null)
            {
                return;
            }

            // With a cooldown of 0.5, a miss at time 10 sets the timer to 10.5, so a tap at 10.3
            // is ignored and one at 10.6 shows. Unscaled time keeps the cooldown running while the
            // game is paused or slowed.
            if (Time.unscaledTime > missTimer)
            {
                missTimer = Time.unscaledTime + missCooldown;

                Utils.ClearListContent(scoreContainer);

                var scoreComponent = Instantiate(scorePrefab);
                scoreComponent.transform.SetParent(scoreContainer, false);
                // A miss shows no number; the Miss type alone decides how the popup looks.
                scoreComponent.Value = string.Empty;
                scoreComponent.ScoreType = FloatingScoreComponent.FloatingTextType.Miss;

                // Viewport coordinates run from 0 to 1, the same range as anchors, so equal min
                // and max anchors place the container over the object. The cast drops depth.
                Vector2 viewportPoint = cam.WorldToViewportPoint(hiddenObject.transform.position);
                scoreContainer.anchorMin = viewportPoint;
                scoreContainer.anchorMax = viewportPoint;
            }
        }

        private void OnNothingTapped(Vector3 point)
        {
            if (Time.unscaledTime > missTimer)
            {
                missTimer = Time.unscaledTime + missCooldown;

                Utils.ClearListContent(scoreContainer);

                var scoreComponent = Instantiate(scorePrefab);
                scoreComponent.transform.SetParent(scoreContainer, false);
                scoreComponent.Value = string.Empty;
                scoreComponent.ScoreType = FloatingScoreComponent.FloatingTextType.Miss;

                // The point is already in screen pixels, so it goes through ScreenToViewportPoint
                // instead of the world conversion used for objects.
                Vector2 viewportPoint = cam.ScreenToViewportPoint(point);
                scoreContainer.anchorMin = viewportPoint;
                scoreContainer.anchorMax = viewportPoint;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            drawerClosedPosition = lootDrawer.localPosition;
        }

        private void OnLootFound(HiddenObject hiddenObject, Loot loot)
        {
            // Marks the session as busy until the unregister at the end of the sequence, which
            // uses the same loot name.
            Signals.Get<SessionAnimationRegisterSignal>().Dispatch(loot.name);

            FloatingLootComponent lootComponent = Instantiate(lootPrefab);
            // Parented to the panel, not scoreContainer, so score popups don't clear it and
            // several loots can be in flight at once.
            lootComponent.transform.SetParent(transform, false);
            lootComponent.Img.LoadSprite(loot.Preview);

            Vector2 viewportPoint = cam.WorldToViewportPoint(hiddenObject.transform.position);
            (lootComponent.transform as RectTransform).anchorMin = viewportPoint;
            (lootComponent.transform as RectTransform).anchorMax = viewportPoint;

            lootDrawer.gameObject.SetActive(true);
            // Stops any drawer tween left from earlier loot, so the new slide does not fight a
            // closing move.
            lootDrawer.DOKill();
            lootComponent.EnableGlow();


            // Timeline: grow to double size in 0.5s, hold for YieldTime, drop the glow, then slide
            // the drawer open by its width in 0.5s. The fly-in and the drawer close start from
            // callbacks and run outside the sequence. With YieldTime 1, the sequence ends after
            // 0.5 + 1 + 0.5 + 2 = 4s.
            Sequence s = DOTween.Sequence();
            s.Append(lootComponent.transform.DOScale(Vector3.one * 2, 0.5f).SetEase(Ease.OutBack));
            s.AppendInterval(lootComponent.YieldTime);
            s.AppendCallback(() => lootComponent.DisableGlow());
            s.Append(lootDrawer.DOLocalMoveX(drawerClosedPosition.x - lootDrawer.rect.width, 0.5f)
                .OnComplete(() =>
                {
                    lootComponent.transform.DOScale(Vector3.one, 1.5f).SetEase(Ease.InOutExpo);
                    lootComponent.transform.DOMove(lootDrawer.TransformPoint(lootDrawer.rect.center), 1.5f)
                        .SetEase(Ease.InOutExpo)
                        .OnComplete(() =>
                        {
                            // Keeps its local values rather than its world position and now moves
                            // with the drawer as it closes; it is cleared when the next game mode
                            // starts.
                            lootComponent.transform.SetParent(lootDrawer, false);
                            lootDrawer.DOLocalMoveX(drawerClosedPosition.x, 0.5f);
                        });
                }));
            s.AppendInterval(lootComponent.YieldTime * 2);
            s.OnComplete(() => { Signals.Get<SessionAnimationUnregisterSignal>().Dispatch(loot.name); });
        }

        private void OnGameModeStarted(GameModeType gameModeType, IGameModeStartupData gameModeStartupData)
        {
            // Drops the loot and popups left from the previous round.
            Utils.ClearListContent(lootDrawer);
            Utils.ClearListContent(scoreContainer);
        }

        private void OnScoreUpdate(HiddenObject hiddenObject, long value, ScoreBreakdownVO scoreBreakdownVo)
        {
            if (hiddenObject == null)
            {
                return;
            }

            Vector3 pos = hiddenObject.transform.position;
            FloatingScoreComponent scoreComponent = Instantiate(scorePrefab);
            Utils.ClearListContent(scoreContainer);
            scoreComponent.transform.SetParent(scoreContainer, false);
            scoreComponent.Value = value.ToString();
            scoreComponent.ScoreType = FloatingScoreComponent.FloatingTextType.Pick;

            Vector2 viewportPoint = cam.WorldToViewportPoint(pos);
            scoreContainer.anchorMin = viewportPoint;
            scoreContainer.anchorMax = viewportPoint;
        }
    }
}

/*
 * Shows notifications one at a time: a sliding text banner, a game-mode banner with an icon, or a
 * numeric countdown, plus a separate color flash. Requests arrive through
 * DisplayGameNotificationSignal, and while one is showing (busy) new ones wait in a first-in,
 * first-out queue. Animate pauses the game timer, raises the panel above its siblings, turns on
 * the input blocker and starts a DOTween sequence. AnimationEnd is reached at the end of that
 * sequence, from SkipCountdown, or when a click completes a game-mode banner; it resumes the
 * timer, hides every part, runs the callback, dispatches GameNotificationEndedSignal and starts
 * the next queued item.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenlevel.HOG.GameMode
{
	public class GameNotificationController : APanelScreenController, IPointerClickHandler
	{
		[SerializeField] private Color notificationColor = Color.yellow;
		[SerializeField] private RectTransform barTransform;
		[SerializeField] private Image gameModeIcon;
		[SerializeField] private RectTransform contentTransform;
		[SerializeField] private Text gameModeLabel;
		[SerializeField] private Image countdownTimer;
		[SerializeField] private Text countdownLabel;
		[SerializeField] private RectTransform blocker;
		[SerializeField] private Image flash;

		private Queue<GameNotificationVO> messages = new Queue<GameNotificationVO>();

		[SerializeField] private float countdownInterval = 1f;

		/// <summary>
		/// Animate sets this and AnimationEnd clears it only after the callback has run, so a
		/// notification dispatched from inside a callback is queued and then shown right after.
		/// </summary>
		private bool busy = false;

		private GameNotificationVO activeNotification;

		/// <summary>
		/// The running sequence, kept so a click can complete it or SkipCountdown can kill it; it
		/// is null between notifications.
		/// </summary>
		private Tween currentTween;

		public override void AddListeners()
		{
			base.AddListeners();
			Signals.Get<DisplayGameNotificationSignal>().AddListener(OnDisplayGameNotification);
			Signals.Get<DisplayScreenFlashSignal>().AddListener(OnDisplayScreenFlash);
		}

		public override void RemoveListeners()
		{
			Signals.Get<DisplayGameNotificationSignal>().RemoveListener(OnDisplayGameNotification);
			Signals.Get<DisplayScreenFlashSignal>().RemoveListener(OnDisplayScreenFlash);
		}

		private void OnDisplayScreenFlash(Color color, float duration, float delay)
		{
			// Moving the panel to the end of its parent's children makes the flash draw over
			// sibling UI.
			transform.SetAsLastSibling();
			flash.gameObject.SetActive(true);
			flash.color = color;
			// Fades from the given color's alpha to 0 after delay seconds; unlike the notification
			// sequences, this tween is not set to ignore time scale.
			flash.DOFade(0f, duration).SetDelay(delay).SetEase(Ease.OutFlash).OnComplete(delegate
			{
				flash.gameObject.SetActive(false);
				Signals.Get<ScreenFlashEndedSignal>().Dispatch();
			});
		}

		private void OnDisplayGameNotification(GameNotificationVO vo)
		{
			if (busy)
			{
				messages.Enqueue(vo);
			}
			else
			{
				Animate(vo);
			}
		}

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			// Every part starts hidden, and Animate or its helpers switch on only what each type
			// needs.
			barTransform.gameObject.SetActive(false);
			contentTransform.gameObject.SetActive(false);
			blocker.gameObject.SetActive(false);
			countdownTimer.gameObject.SetActive(false);
		}

		private void Animate(GameNotificationVO vo)
		{
			ASingleton<TimerManager>.Instance.Pause();
			transform.SetAsLastSibling();
			blocker.gameObject.SetActive(true);
			busy = true;
			// Banner types may overwrite this text further down.
			gameModeLabel.text = Localization.GetLocaText(vo.LocaId, null);
			activeNotification = vo;
			switch (vo.NotificationType)
			{
				// Any type not listed here falls back to the sliding banner.
				default:
				case GameNotificationType.None:
				case GameNotificationType.StandardNotification:
				case GameNotificationType.GameModeNotification:
					AnimateNotification(vo);
					break;
				case GameNotificationType.CountdownTimer:
					AnimateCountdown(vo);
					break;
			}
		}

		private void AnimateNotification(GameNotificationVO vo)
		{
			barTransform.gameObject.SetActive(true);
			contentTransform.gameObject.SetActive(true);
			if (vo.NotificationType == GameNotificationType.GameModeNotification)
			{
				gameModeIcon.gameObject.SetActive(true);
				SpriteProviderUtils.LoadSprite(gameModeIcon, Utils.GetSpriteName(vo.GameModeType));
				// The label takes the icon image's tint.
				gameModeLabel.color = gameModeIcon.color;
				if (vo.GameModeType == HOGGameModeType.TimeLimit)
				{
					Location location;
					if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById<Location>(vo.LocationId, out location))
					{
						float masteryLevel = location.CalculateMasteryLevel(ASingleton<ModelManager>.Instance.Player.GetItemValue(vo.LocationId, PlayerInventoryType.Inventory));
						// Mastery is floored and then clamped into the TimeLimits array: with five
						// entries, mastery 2.7 picks index 2 and mastery 9 picks index 4.
						float timeLimit = ASingleton<ConfigManager>.Instance.HOGModeConfig.TimeLimits[(int)Mathf.Clamp(Mathf.Floor(masteryLevel), 0, ASingleton<ConfigManager>.Instance.HOGModeConfig.TimeLimits.Length - 1)];
						// The template gets the game type name, the time limit, half the label's
						// font size (40 becomes "20") and the localized word for seconds; if the
						// location is not found, the label keeps the text set in Animate.
						gameModeLabel.text = Localization.GetLocaText("screen.notification", new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("%gametype%", Localization.GetLocaText(Utils.GetLocaId(vo.GameModeType), null)), new KeyValuePair<string, string>("%timelimit%", timeLimit.ToString()), new KeyValuePair<string, string>("%fontsize%", (gameModeLabel.fontSize / 2).ToString()), new KeyValuePair<string, string>("%seconds%", Localization.GetLocaText("time.seconds", null)) });
					}
				}
				else
				{
					gameModeLabel.text = Localization.GetLocaText(Utils.GetLocaId(vo.GameModeType), null);
				}
			}
			else
			{
				gameModeIcon.gameObject.SetActive(false);
				gameModeLabel.color = notificationColor;
			}
			Sequence s = DOTween.Sequence();
			// Passing true runs the sequence on unscaled time, so it still plays while the time
			// scale is zero.
			s.SetUpdate(true);
			// The bar is offset 2000 units right and the content 2000 left so that both slide in
			// to x = 0.
			barTransform.anchoredPosition += Vector2.right * 2000f;
			contentTransform.anchoredPosition += Vector2.left * 2000f;
			// With TransitionDuration 0.5 and YieldDuration 2, the bar slides in over 0.25 s, the
			// content slides in over 0.25 s, both hold for 2 s, a further 0.25 s passes, the
			// content leaves right over 0.25 s and the bar leaves left over 0.25 s: 3.25 s in all.
			s.Append(barTransform.DOAnchorPosX(0f, vo.TransitionDuration / 2f));
			s.Append(contentTransform.DOAnchorPosX(0f, vo.TransitionDuration / 2f));
			// This tweens the bar to the position it already has, so it acts as a wait.
			s.Append(barTransform.DOAnchorPosX(0f, vo.YieldDuration));
			s.Append(barTransform.DOAnchorPosX(0f, vo.TransitionDuration / 2f));
			s.Append(contentTransform.DOAnchorPosX(2000f, vo.TransitionDuration / 2f));
			s.Append(barTransform.DOAnchorPosX(-2000f, vo.TransitionDuration / 2f));
			s.AppendCallback(delegate
			{
				AnimationEnd(vo);
			});
			currentTween = s;
		}

		/// <summary>
		/// Does nothing when idle. The running sequence is killed as well, so it does not end the
		/// notification a second time.
		/// </summary>
		public void SkipCountdown()
		{
			if (busy)
			{
				countdownTimer.DOKill();
				if (currentTween != null)
				{
					currentTween.Kill();
				}
				AnimationEnd(activeNotification);
			}
		}

		private void AnimateCountdown(GameNotificationVO vo)
		{
			// counter numbers the sound events: with Seconds 3 they fire with 1 now, with 2, 3 and
			// 4 as each interval ends, and with 5 at the end.
			int counter = 0;
			ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/countdown_number", false, new KeyValuePair<string, float>("counter", ++counter));
			Sequence s = DOTween.Sequence();
			s.SetUpdate(true);
			countdownTimer.gameObject.SetActive(true);
			countdownLabel.text = vo.Seconds.ToString("00");
			countdownTimer.fillAmount = 1f;
			// Alpha and scale are reset because the previous countdown ended grown and faded out.
			countdownTimer.GetComponent<CanvasGroup>().alpha = 1f;
			countdownTimer.transform.localScale = Vector3.one;
			// There is one fill tween per second shown, each draining the ring from full over
			// countdownInterval; its completion shows the next lower number, so 3 runs 03, 02, 01,
			// 00.
			for (int secondsLeft = vo.Seconds; secondsLeft > 0; secondsLeft--)
			{
				// This value is copied on each pass so that each closure shows its own number.
				int sec = secondsLeft - 1;
				countdownTimer.fillAmount = 1f;
				Tween t = countdownTimer.DOFillAmount(0f, countdownInterval).OnComplete(delegate
				{
					countdownLabel.text = sec.ToString("00");
					countdownTimer.fillAmount = 1f;
					ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/countdown_number", false, new KeyValuePair<string, float>("counter", ++counter));
				});
				s.Append(t);
			}
			// The ring grows to three times its size while its CanvasGroup fades, both over 0.25
			// s.
			s.Append(countdownTimer.transform.DOScale(new Vector3(3f, 3f, 3f), 0.25f));
			s.Join(countdownTimer.GetComponent<CanvasGroup>().DOFade(0f, 0.25f));
			s.AppendCallback(delegate
			{
				ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ingame/countdown_number", false, new KeyValuePair<string, float>("counter", ++counter));
				AnimationEnd(vo);
			});
			currentTween = s;
		}

		private void AnimationEnd(GameNotificationVO vo)
		{
			// Cleared first, so a click during the callback finds no tween to complete.
			currentTween = null;
			ASingleton<TimerManager>.Instance.Resume();
			// After a full banner run the bar sits at -2000 and the content at 2000; these offsets
			// bring both back to 0 for the next slide-in.
			barTransform.anchoredPosition += Vector2.right * 2000f;
			contentTransform.anchoredPosition += Vector2.left * 2000f;
			blocker.gameObject.SetActive(false);
			barTransform.gameObject.SetActive(false);
			contentTransform.gameObject.SetActive(false);
			countdownTimer.gameObject.SetActive(false);
			if (vo.Callback != null)
			{
				vo.Callback();
			}
			Signals.Get<GameNotificationEndedSignal>().Dispatch(vo.LocaId);
			busy = false;
			// Only one queued notification is started here; when it ends, it starts the next.
			if (messages.Count > 0)
			{
				Animate(messages.Dequeue());
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Only game-mode banners can be cut short by a click; Complete(true) jumps to the end
			// and fires the callbacks, so AnimationEnd runs.
			if (activeNotification != null && activeNotification.NotificationType == GameNotificationType.GameModeNotification && currentTween != null)
			{
				currentTween.Complete(true);
			}
		}
	}
}

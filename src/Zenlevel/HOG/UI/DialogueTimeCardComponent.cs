/*
 * Shows a time card with an optional background and localized text, then fades it in. It either
 * dismisses itself after a set duration or waits for Dismiss to be called. Dismissing fades the
 * card out, dispatches DialogueTimeCardFinishedSignal and deactivates the object.
 */
using Zenlevel.Loca;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.DialogueSystem.Actions;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	public class DialogueTimeCardComponent : MonoBehaviour
	{
		[SerializeField]
		private Image background;

		[SerializeField]
		private Text label;

		[SerializeField]
		private Button button;

		[SerializeField]
		private CanvasGroup canvasGroup;

		/// <summary>
		/// Pending auto-dismiss timer. It is null when no duration was set or after Dismiss has
		/// run.
		/// </summary>
		private Sequence sequence;

		public void Setup(DialogueTimeCardVO vo)
		{
			if (vo.sprite != null)
			{
				background.gameObject.SetActive(true);
				background.sprite = vo.sprite;
			}
			else
			{
				background.gameObject.SetActive(false);
			}

			canvasGroup.alpha = 0;
			if (string.IsNullOrEmpty(vo.LocalizationKey))
			{
				label.gameObject.SetActive(false);
			}
			else
			{
				label.gameObject.SetActive(true);
				label.text = Localization.GetLocaText(vo.LocalizationKey);
			}

			gameObject.SetActive(true);
			// The button stays disabled during the 0.5-second fade-in, so it cannot be used before
			// the card is fully visible.
			button.enabled = false;
			canvasGroup.DOFade(1, 0.5f).OnComplete(() =>
			{
				button.enabled = true;
			});

			// A Duration of zero or less sets no timer, so the card stays up until Dismiss is
			// called.
			if (vo.Duration > 0)
			{
				sequence = DOTween.Sequence();
				sequence.AppendInterval(vo.Duration);
				sequence.AppendCallback(Dismiss);
			}
		}

		public void Dismiss()
		{
			if (sequence != null)
			{
				// Completes the timer without callbacks so Dismiss is not triggered a second time,
				// then drops it.
				sequence.Complete(false);
				sequence = null;
			}

			canvasGroup.DOFade(0, 0.5f).OnComplete(() =>
			{
				Signals.Get<DialogueTimeCardFinishedSignal>().Dispatch();
				gameObject.SetActive(false);
			});
		}

		public void Flush()
		{
			background.sprite = null;
		}
	}
}

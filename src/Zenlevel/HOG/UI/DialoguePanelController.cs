/*
 * Drives the dialogue overlay from messaging signals. A start signal shows the content, and
 * character signals place speakers into the left or right dialogue box. Box-show signals pick the
 * speaking box and animate it, and the end signal restores camera effects and hides the panel.
 * Listeners are registered in AddListeners and removed in RemoveListeners. Between signals the
 * panel tracks the active box, the last speaker's name and the right-hand character. Finished
 * lines, transitions and closure are reported back through outgoing signals so the dialogue flow
 * can advance.
 */
using Zenlevel.Loca;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.DialogueSystem.Actions;
using Zenlevel.HOG.Messaging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Zenlevel.HOG.UI
{
	public class DialoguePanelController : APanelScreenController
	{
		/// <summary>
		/// Box that showed the most recent line. It is cleared on properties set and at dialogue
		/// end, so the next line has no predecessor and no out-transition plays.
		/// </summary>
		private DialogueBoxComponent activeTarget;

		/// <summary>
		/// True when the latest line's speaker differs from the previous one. It decides whether
		/// transitions and the new-window sound run.
		/// </summary>
		private bool animate;

		/// <summary>
		/// Name of the last speaker, compared against each new line to decide whether to animate.
		/// Null means the next line always animates.
		/// </summary>
		private string activeCharacterName;

		[SerializeField]
		private GameObject content;

		[SerializeField]
		private DialogueBoxComponent leftDialogueBox;

		[SerializeField]
		private DialogueBoxComponent rightDialogueBox;

		[SerializeField]
		private GameObject textBoxContainer;

		[SerializeField]
		private ACharacterTransition defaultInTransition;

		[SerializeField]
		private ACharacterTransition defaultOutTransition;

		/// <summary>
		/// Seconds the slide-in tween in AnimateIn takes.
		/// </summary>
		[SerializeField]
		private float TransitionInDuration = 1.5f;

		[SerializeField]
		private Text itemLabel;

		[SerializeField]
		private RectTransform itemLabelContainer;

		[SerializeField]
		private DialogueContentComponent leftContentComponent;

		[SerializeField]
		private DialogueContentComponent rightContentComponent;

		[SerializeField]
		private DialogueContentComponent centerContentComponent;

		[SerializeField]
		private DialogueTimeCardComponent dialogueTimeCardComponent;

		[SerializeField]
		private Image background;

		/// <summary>
		/// Character last assigned to the right box, or null. CurrentDialogueBoxComponent sends a
		/// speaker to the right box only when their name matches this one.
		/// </summary>
		private DialogueCharacterConfiguration currentRightCharacter;

		#region Init

		public override void AddListeners()
		{
			base.AddListeners();
			Signals.Get<StartDialogueSignal>().AddListener(OnDialogueStarted);
			Signals.Get<ShowDialogueBoxSignal>().AddListener(OnDialogueBoxShow);
			Signals.Get<SetCharacterInDialogueSignal>().AddListener(OnCharacterSet);
			Signals.Get<ChangeDialogueBackgroundSignal>().AddListener(OnChangeBackground);
			Signals.Get<CharacterTransitionSignal>().AddListener(OnCharacterTransition);
			Signals.Get<EndDialogueSignal>().AddListener(OnEndDialogue);
			Signals.Get<DisplayDialogueTimeCardSignal>().AddListener(OnDisplayDialogueTimeCard);
			Signals.Get<DisplayContentActionSignal>().AddListener(OnDisplayContent);
			Signals.Get<HideContentActionSignal>().AddListener(OnHideContent);

			// Both boxes share one handler, so a finished line from either side is reported the
			// same way.
			rightDialogueBox.DialogueLineFinished += OnDialogueLineFinished;
			leftDialogueBox.DialogueLineFinished += OnDialogueLineFinished;

			// Each content slot's button copies that slot's label text into the shared item label,
			// so clicking a shown item names it.
			leftContentComponent.gameObject.GetComponent<Button>().onClick.AddListener(() => HandleContentComponentClicked(leftContentComponent));
			centerContentComponent.gameObject.GetComponent<Button>().onClick.AddListener(() => HandleContentComponentClicked(centerContentComponent));
			rightContentComponent.gameObject.GetComponent<Button>().onClick.AddListener(() => HandleContentComponentClicked(rightContentComponent));
		}

		private void HandleContentComponentClicked(DialogueContentComponent contentComponent)
		{
			itemLabel.text = contentComponent.Label.text;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Moving to the last sibling makes Unity UI draw the panel above its siblings.
			transform.SetAsLastSibling();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			// Clearing sprites and content on disable, then announcing closure, leaves the panel
			// blank for its next opening.
			Flush();
			content.SetActive(false);
			Signals.Get<DialoguePanelClosedSignal>().Dispatch();
		}

		public override void RemoveListeners()
		{
			base.RemoveListeners();
			Signals.Get<StartDialogueSignal>().RemoveListener(OnDialogueStarted);
			Signals.Get<ShowDialogueBoxSignal>().RemoveListener(OnDialogueBoxShow);
			Signals.Get<SetCharacterInDialogueSignal>().RemoveListener(OnCharacterSet);
			Signals.Get<CharacterTransitionSignal>().RemoveListener(OnCharacterTransition);
			Signals.Get<ChangeDialogueBackgroundSignal>().RemoveListener(OnChangeBackground);
			Signals.Get<EndDialogueSignal>().RemoveListener(OnEndDialogue);
			Signals.Get<DisplayDialogueTimeCardSignal>().RemoveListener(OnDisplayDialogueTimeCard);

			rightDialogueBox.DialogueLineFinished -= OnDialogueLineFinished;
			leftDialogueBox.DialogueLineFinished -= OnDialogueLineFinished;

			Signals.Get<DisplayContentActionSignal>().RemoveListener(OnDisplayContent);
			Signals.Get<HideContentActionSignal>().RemoveListener(OnHideContent);
		}

		#endregion

		#region DialogueTimeCard

		private void OnDisplayDialogueTimeCard(DialogueTimeCardVO vo)
		{
			dialogueTimeCardComponent.Setup(vo);
		}

		#endregion

		#region Content

		private void OnHideContent(DialogueContentVO dialogueContentVo)
		{
			DialogueContentComponent dialogueContentComponent = null;
			// Any position other than Left or Right falls through to the center slot.
			switch (dialogueContentVo.Position)
			{
				case DisplayContentAction.Position.Left:
					dialogueContentComponent = leftContentComponent;
					break;
				case DisplayContentAction.Position.Right:
					dialogueContentComponent = rightContentComponent;
					break;
				default:
					dialogueContentComponent = centerContentComponent;
					break;
			}

			// Delay is passed as the fade duration in seconds, so the slot fades out over that
			// time rather than after it.
			dialogueContentComponent.CanvasGroup.DOFade(0.0f, dialogueContentVo.Delay);
		}

		private void OnDisplayContent(DialogueContentVO dialogueContentVo)
		{
			DialogueContentComponent dialogueContentComponent = null;
			switch (dialogueContentVo.Position)
			{
				case DisplayContentAction.Position.Left:
					dialogueContentComponent = leftContentComponent;
					break;
				case DisplayContentAction.Position.Right:
					dialogueContentComponent = rightContentComponent;
					break;
				default:
					dialogueContentComponent = centerContentComponent;
					break;
			}
			// Alpha starts at 0 so the new sprite fades in from invisible over Delay seconds
			// instead of appearing at once.
			dialogueContentComponent.CanvasGroup.alpha = 0;
			dialogueContentComponent.Image.sprite = dialogueContentVo.Sprite;

			// A null or empty label key hides the caption. Otherwise the key is looked up through
			// Localization.
			if (!string.IsNullOrEmpty(dialogueContentVo.Label))
			{
				dialogueContentComponent.Label.gameObject.SetActive(true);
				dialogueContentComponent.Label.text = Localization.GetLocaText(dialogueContentVo.Label);
			}
			else
			{
				dialogueContentComponent.Label.gameObject.SetActive(false);
			}	
			dialogueContentComponent.CanvasGroup.DOFade(1.0f, dialogueContentVo.Delay);
		}


		#endregion

		private void OnChangeBackground(Sprite sprite, int blurLevel, ColorCorrectionCurvesRGB colorCorrection)
		{
			background.sprite = sprite;
			// A null sprite hides the background image instead of showing an empty one.
			if (sprite != null)
			{
				background.gameObject.SetActive(true);
			}
			else
			{
				background.gameObject.SetActive(false);
			}

			// Without a main camera the background still changes, but blur, colour correction and
			// desaturation are skipped.
			if (Camera.main == null)
				return;

			PostProcessor postProcessor = Camera.main.GetComponent<PostProcessor>();
			postProcessor.SetBlurDownsizeFactor(blurLevel);
			if (colorCorrection != null)
			{
				postProcessor.SetColorCorrection(colorCorrection);
			}

			GraphicsConfig graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
			// These camera effects stay on until OnEndDialogue turns them off.
			graphicsConfig.Blur = true;
			graphicsConfig.Desaturate = true;
		}

		private void OnDialogueStarted()
		{
			content.SetActive(true);
			// Both speech bubbles start hidden. A bubble appears only once OnDialogueBoxShow picks
			// the speaking box.
			rightDialogueBox.ShowSpeechBubble(false);
			leftDialogueBox.ShowSpeechBubble(false);
		}

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			// Resets the panel to empty: both boxes are hidden, speaker tracking is cleared and
			// all three content slots are made transparent. This keeps state from an earlier
			// dialogue out of the next one.
			content.SetActive(false);
            rightDialogueBox.gameObject.SetActive(false);
			rightDialogueBox.ShowSpeechBubble(false);
			leftDialogueBox.gameObject.SetActive(false);
			leftDialogueBox.ShowSpeechBubble(false);
			activeTarget = null;
			activeCharacterName = null;
			centerContentComponent.CanvasGroup.alpha = 0;
			leftContentComponent.CanvasGroup.alpha = 0;
			rightContentComponent.CanvasGroup.alpha = 0;
			transform.SetAsLastSibling();
		}

		private void OnCharacterSet(DialogueCharacterConfiguration characterConfig, bool isRightBox, bool animateIn)
		{
			if (isRightBox)
			{
				// Stored even when null, so clearing the right character also stops
				// CurrentDialogueBoxComponent from sending speakers to the right box.
				currentRightCharacter = characterConfig;
				if (characterConfig == null)
				{
					rightDialogueBox.gameObject.SetActive(false);
					return;
				}

				rightDialogueBox.gameObject.SetActive(true);
				rightDialogueBox.SetupCharacter(characterConfig);

				if (animateIn)
				{
					AnimateIn(rightDialogueBox.transform as RectTransform, isRightBox);
				}


			}
			else
			{
				if (characterConfig == null)
				{
					leftDialogueBox.gameObject.SetActive(false);
					return;
				}

				leftDialogueBox.gameObject.SetActive(true);
				leftDialogueBox.SetupCharacter(characterConfig);

				if (animateIn)
				{
					AnimateIn(leftDialogueBox.transform as RectTransform, isRightBox);
				}
			}
		}

		private void AnimateIn(RectTransform rectTransform, bool right)
		{
			// Example: a right box 200 wide at local x 0 jumps to x 300 and eases back to 0 with
			// OutExpo. A left box starts at -300 instead.
			float offset = right ? rectTransform.rect.width * 1.5f : -rectTransform.rect.width * 1.5f;
			float end = rectTransform.localPosition.x;
			rectTransform.localPosition = new Vector3(rectTransform.localPosition.x + offset, rectTransform.localPosition.y,
				rectTransform.localPosition.z);
			rectTransform.DOLocalMoveX(end, TransitionInDuration).SetEase(Ease.OutExpo);
		}

		/// <summary>
		/// Dispatches CharacterTransitionFinishedSignal exactly once. With a transition and
		/// waitFinish true it fires on tween completion; in every other case it fires immediately.
		/// </summary>
		private void OnCharacterTransition(ACharacterTransition characterTransition, bool left, bool waitFinish)
		{
			// Here a true flag selects the left box, the reverse of isRightBox in OnCharacterSet.
			DialogueBoxComponent dialogueBox = left ? leftDialogueBox : rightDialogueBox;
			if (characterTransition != null)
			{
				Tween tween = characterTransition.Animate(dialogueBox);
				if (waitFinish)
				{
					tween.OnComplete(() =>
					{
						Signals.Get<CharacterTransitionFinishedSignal>().Dispatch();
					});
				}
				else
				{
					Signals.Get<CharacterTransitionFinishedSignal>().Dispatch();
				}
			}
			else
			{
				Signals.Get<CharacterTransitionFinishedSignal>().Dispatch();
			}
		}

		private DialogueBoxComponent CurrentDialogueBoxComponent(string character)
		{
			DialogueBoxComponent dialogueBoxComponent;
			// Any speaker not matching the right character speaks from the left box, including
			// when no right character is set.
			if (currentRightCharacter != null && character.Equals(currentRightCharacter.CharacterName))
			{
				dialogueBoxComponent = rightDialogueBox;
			}
			else
			{
				dialogueBoxComponent = leftDialogueBox;
			}

			return dialogueBoxComponent;
		}

		private void OnDialogueLineFinished(ACharacterTransition characterTransition, bool skip)
		{
			// Forwards the skip flag to listeners, then hides both bubbles until the next line is
			// shown.
			Signals.Get<DialogueLineFinishedSignal>().Dispatch(skip);
			rightDialogueBox.ShowSpeechBubble(false);
			leftDialogueBox.ShowSpeechBubble(false);
		}

		private void OnDialogueBoxShow(DialogueBoxVO dialogueVO)
		{
			// The previous box is kept so it can be animated out when the speaker changes.
			DialogueBoxComponent previousTarget = activeTarget;
			activeTarget = CurrentDialogueBoxComponent(dialogueVO.Character.CharacterName);
			// Example: for lines by A, A, then B, the first line animates (no previous name), the
			// second does not, and the third does.
			animate = activeCharacterName == null || activeCharacterName != dialogueVO.Character.CharacterName;

			activeCharacterName = dialogueVO.Character.CharacterName;
			activeTarget.SetData(dialogueVO);

			// The out-transition runs only when there was a previous box and the speaker changed.
			// A per-line transition takes precedence over the default.
			if (previousTarget != null && animate)
			{
				ACharacterTransition animation = dialogueVO.OutTransition == null ? defaultOutTransition : dialogueVO.OutTransition;
				Tween tween = animation.Animate(previousTarget);
				tween.OnComplete(() =>
				{
				});
			}

			if (animate)
			{
				ACharacterTransition animation = dialogueVO.InTransition == null ? defaultInTransition : dialogueVO.InTransition;
				animation.Animate(activeTarget);
				activeTarget.ShowSpeechBubble(true);
				activeTarget.Play();
				// Compares the character names shown in the previous and new boxes. When the same
				// box takes the new line, both sides read one object, so no sound plays.
				if (previousTarget == null || previousTarget.Character.CurrentChar.CharacterName != activeTarget.Character.CurrentChar.CharacterName)
				{
					HOGAudioManager.Instance.PlayEvent("event:/ui/ui_text_new_window");
				}
			}
			else
			{
				// Same speaker as before: the bubble is shown and the line is played without any
				// transition or sound.
				activeTarget.ShowSpeechBubble(true);
				activeTarget.Play();
			}
		}

		private void OnEndDialogue()
		{
			// Camera effects are undone only when a main camera exists. Tracking is cleared and
			// the panel hidden regardless.
			if (Camera.main != null)
			{
				Camera.main.GetComponent<PostProcessor>().SetColorCorrection(null);
				GraphicsConfig graphicsConfig = Camera.main.GetComponent<GraphicsConfig>();
				graphicsConfig.Blur = false;
				graphicsConfig.Desaturate = false;
			}

			activeTarget = null;
			activeCharacterName = null;

			// The panel is hidden through UIManager, using its GameObject name as the key.
			UIManager.Instance.HidePanel(gameObject.name);
		}

		/// <summary>
		/// Releases the sprites held by the background and by each child component. OnDisable calls
		/// this.
		/// </summary>
		public void Flush()
		{
			background.sprite = null;
			background.sprite = null;
			leftContentComponent.Flush();
			rightContentComponent.Flush();
			centerContentComponent.Flush();
			leftDialogueBox.Flush();
			rightDialogueBox.Flush();
			dialogueTimeCardComponent.Flush();
		}
	}
}

using System;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Markup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// Displays the data for one current dialogue line. This script is located at the root of the prefab. It displays
	/// the text, character image, and a name box.
	/// </summary>
	public class DialogueBoxComponent : MonoBehaviour
	{
		[SerializeField]
		private DialogueCharacterComponent character;
		[SerializeField]
		private RectTransform textBoxContainer;
		[SerializeField]
		private Text textBox;
		[SerializeField]
		private MarkupTypewriter markupTypewriter;
		[SerializeField]
		private CanvasGroup canvasGroup;
		[SerializeField]
		private CanvasGroup darken;

		public CanvasGroup CanvasGroup
		{
			get
			{
				if (canvasGroup == null)
				{
					canvasGroup = GetComponent<CanvasGroup>();
				}
				return canvasGroup;
			}
		}

		public DialogueCharacterComponent Character
		{
			get { return this.character; }
		}

		private bool revertToDefault;
		private string nextText;
		private float startTextSpeed;
		private float endTextSpeed = 0;
		private PennerEasingFunctions.Function textEasing;
		private DialogueTextState currentTextState;
		private bool skip;
		private Vector3 startPosition;
		private Vector3 startScale;
		private bool dirty = false;

		public event Action<ACharacterTransition, bool> DialogueLineFinished;

		ACharacterTransition outTransition;

		private void Awake()
		{
			this.markupTypewriter.OnFinished += this.OnTypingFinished;
			this.markupTypewriter.OnChar += this.OnCharHit;
		}

		private void OnDestroy()
		{
			this.markupTypewriter.OnFinished -= this.OnTypingFinished;
			this.markupTypewriter.OnChar -= this.OnCharHit;
		}

		/// <summary>
		/// Sets the data to display.
		/// </summary>
		/// <param name="dialogueVO">The data to use for this line.</param>
		public void SetData(DialogueBoxVO dialogueVO)
		{
			this.nextText = dialogueVO.LocalizationValue;
			this.skip = false;
			this.outTransition = dialogueVO.OutTransition;

			// Speed presets come from the narrative config; the start speed, end speed and easing
			// it fills in drive the typewriter in AnimateText.
			ConfigManager.Instance.NarrativeConfig.TryGetDialogueConfig(dialogueVO.Speed, out this.startTextSpeed, out this.endTextSpeed, out this.textEasing);

			this.character.SetExpression(dialogueVO.Character.Portrait);
			this.revertToDefault = dialogueVO.RevertToDefault;
		}

		public void ShowSpeechBubble(bool value)
		{
			this.textBoxContainer.gameObject.SetActive(value);
			this.character.CanvasGroup.alpha = value ? 1 : 0;
		}

		public void SetupCharacter(DialogueCharacterConfiguration charConfig)
		{
			if (!this.dirty)
			{
				// The first setup records the resting position and portrait scale; later setups
				// restore them so a reused box starts from the same layout.
				this.startPosition = this.transform.localPosition;
				this.startScale = this.Character.CharPortrait.transform.localScale;
				this.CanvasGroup.alpha = 1.0f;
				this.dirty = true;
			}
			else
			{
				this.transform.localPosition = this.startPosition;
				this.Character.CharPortrait.transform.localScale = this.startScale;
				this.CanvasGroup.alpha = 1.0f;
			}

			character.SetupCharacter(charConfig);
		}

		/// <summary>
		/// Called when a new letter in the text is being revealed.
		/// </summary>
		/// <param name="obj">The index of the character that was revealed.</param>
		private void OnCharHit(int obj)
		{
			// A start speed of zero means the text appears at once, so no typing sound is played
			// for it.
			if(this.startTextSpeed == 0)
			{
				return;
			}

			// Play the typing sound
			HOGAudioManager.Instance.PlayEvent("event:/ui/ui_text_typing", true);
		}

		/// <summary>
		/// Facade for flipping the characters image.
		/// </summary>
		public void Flip(bool isFlipped)
		{
			// Flipping changes the portrait scale, so the stored scale is updated and the next
			// SetupCharacter restores the flipped scale.
			this.startScale = this.character.Flip(isFlipped);
		}

		/// <summary>
		/// Starts this instance also activates this line. Use skip to progress to next line manually.
		/// </summary>
		public void Play()
		{
			if (!this.gameObject.activeSelf)
			{
				this.gameObject.SetActive(true);
			}

			this.AnimateText();
		}

		/// <summary>
		/// Called when the text has been revealed.
		/// </summary>
		private void OnTypingFinished()
		{
			this.currentTextState = DialogueTextState.Finished;
		}

		/// <summary>
		/// Is called if a user wants to skip the dialogue.
		/// </summary>
		public void Skip()
		{
			// The first skip only completes the typing; the second skip, once the state is
			// Finished, ends the line. In None the call does nothing.
			switch (this.currentTextState)
			{
				case DialogueTextState.Animating:
					this.markupTypewriter.Finish();
					// Records that the reader cut the typing short; it is passed on with
					// DialogueLineFinished.
					this.skip = true;
					break;
				case DialogueTextState.Finished:
					this.Finish();
					break;
			}
		}

		/// <summary>
		/// Is called when the dialogue is finished all remaining texts revealed.
		/// </summary>
		private void Finish()
		{
			this.currentTextState = DialogueTextState.None;

			// Portrait 0 is treated as the default expression, so every character needs at least
			// one portrait.
			if (this.revertToDefault && this.character.CurrentChar != null)
			{
				this.character.SetExpression(this.character.CurrentChar.Portraits[0].ExpressionKey);
			}

			if (this.DialogueLineFinished != null)
			{
				this.DialogueLineFinished(this.outTransition, this.skip);
			}
		}

		private void AnimateText()
		{
			this.currentTextState = DialogueTextState.Animating;
			// Text, speeds and easing must be set by SetData before Play, or the previous line's
			// values are used.
			this.markupTypewriter.Setup(this.nextText, this.startTextSpeed, this.endTextSpeed, this.textEasing).Play();
		}

		public void Flush()
		{
			this.character.Flush();
		}
	}
}

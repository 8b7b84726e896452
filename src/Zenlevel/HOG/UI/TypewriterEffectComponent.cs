using System;
using System.Collections;
using Zenlevel.HOG.Markup;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// Animates a text by incrementing the letters that should be shown. Letter visibility is controlled with an uv mapp.
	/// </summary>
	[RequireComponent(typeof(Text))]
	[RequireComponent(typeof(TextLetterIDAsUV1))]
	[AddComponentMenu("UI/HOG/Effect/Typewriter", 14)]
	public class TypewriterEffectComponent : MonoBehaviour
	{
		/// <summary>
		/// Pause in seconds before the next letter is revealed; not positive for no pause.
		/// </summary>
		[NonSerialized]
		public float Wait = -1;

		[SerializeField]
		protected bool playOnEnabled = false;

		private int lastTextLetterIdx;

		private int letter2ShowIdx;

		private IEnumerator coroutine;
		private Material material;
		private Text text;
		private SpeedTag startSpeed;
		private SpeedTag currSpeed;

		/// <summary>
		/// Executed every time the next letter is revealed, also provides the idx of the new character.
		/// </summary>
		public event Action<int> OnLetter;
		public event Action OnFinished;
		public event Action OnReset;

		protected virtual void Awake()
		{
			this.material = new Material(Shader.Find("HOG/UI Text"));

			this.text = GetComponent<Text>();
			this.text.material = this.material;
		}

		public void SetText(string text, int visibleLength = -1)
		{
			this.text.text = text;
			// A visibleLength of zero or less counts the letters of the text without its HTML
			// tags.
			lastTextLetterIdx = visibleLength > 0 ? visibleLength : text.StripHTMLTags().Length;
		}

		public void SetSpeed(SpeedTag speed)
		{
			this.currSpeed = speed;
		}

		public void Play(float textSpeed = .01f)
		{
			Play(new SpeedTag(0, textSpeed, PennerEasingFunctions.Function.Linear, lastTextLetterIdx));
		}

		public void Play(SpeedTag startTag)
		{
			currSpeed = startSpeed = startTag;
			currSpeed.Easing.Start();

			Play();
		}

		private void Play()
		{
			this.letter2ShowIdx = 0;

			// A running animation is not started twice; only its letter index is reset.
			if (this.coroutine == null)
			{
				StartCoroutine(this.coroutine = Animate());
			}
		}

		public void Finish()
		{
			this.letter2ShowIdx = lastTextLetterIdx;

			// The stored coroutine is null when none is running, so it is stopped only when set.
			if (this.coroutine != null)
			{
				StopCoroutine(this.coroutine);
			}
			this.coroutine = null;

			this.material.SetFloat("_LetterIdToShow", this.letter2ShowIdx);

			if (OnFinished != null)
			{
				OnFinished();
			}
		}

		protected void OnEnable()
		{
			if (!playOnEnabled)
			{
				return;
			}

			this.Play();
		}

		protected void OnDisable()
		{
			if (this.coroutine == null)
			{
				return;
			}

			StopCoroutine(this.coroutine);
			this.coroutine = null;
		}

		protected IEnumerator Animate()
		{
			var amountCharsTbShownNext = .0f;
			var speedTag = currSpeed;

			while (this.lastTextLetterIdx > this.letter2ShowIdx)
			{
				// Speed is seconds per letter, eased from Start to End across the letter index.
				double speed = speedTag.Easing.Next(this.letter2ShowIdx, speedTag.Start, speedTag.End);
				// Letters due this frame assume 30 fps; for example, a speed of 0.01 gives about
				// 3.3 letters per frame. The clamp keeps it from passing the last letter.
				amountCharsTbShownNext += Mathf.Clamp((float)(1 / 30f / speed), 0f, this.lastTextLetterIdx - this.letter2ShowIdx);

				while (amountCharsTbShownNext >= 1f)
				{
					var breakOut = false;

					if (OnLetter != null)
					{
						OnLetter(this.letter2ShowIdx);

						// A handler may change the speed through SetSpeed; the new tag takes
						// effect after this letter, and the frame's batch stops.
						if (currSpeed != speedTag)
						{
							speedTag = currSpeed;
							breakOut = true;
						}
					}

					if (Wait > 0)
					{
						yield return new WaitForSeconds(Wait);
						// Wait applies once, before the next letter, and is then cleared.
						Wait = -1;
					}

					this.material.SetFloat("_LetterIdToShow", ++this.letter2ShowIdx);
					amountCharsTbShownNext--;

					if (breakOut)
					{
						break;
					}
				}

				yield return null;
			}

			if (OnFinished != null)
			{
				OnFinished();
			}

			this.coroutine = null;
		}

		public void Reset()
		{
			Wait = -1;
			currSpeed = startSpeed;
			letter2ShowIdx = 0;
			// After Reset, SetText must run again or Play reveals nothing.
			lastTextLetterIdx = 0;

			if (OnReset != null)
			{
				OnReset();
			}

			if (this.coroutine == null)
			{
				return;
			}

			StopCoroutine(this.coroutine);
			this.coroutine = null;
		}
	}
}

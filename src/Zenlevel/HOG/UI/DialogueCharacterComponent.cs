/*
 * Shows a dialogue speaker's portrait and name, and cross-fades between expressions using two
 * stacked Images. charPortrait holds the expression on show and swapCharPortrait receives the
 * incoming one. Each Image gets its own material so the shader's _Fade and _Color can be tweened
 * separately. SetupCharacter must run before SetExpression, which does nothing while no character
 * is set. After a fade the two Images trade sprites and offsets and reset _Fade, so charPortrait
 * again holds the shown expression.
 */
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	public class DialogueCharacterComponent : MonoBehaviour
	{
		[SerializeField]
		private Image charPortrait;

		[SerializeField]
		private Image swapCharPortrait;

		[SerializeField]
		private Text charName;

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private float fadeDuration = 1.0f;

		[SerializeField]
		private Ease expressionEaseIn = Ease.OutFlash;

		[SerializeField]
		private Ease expressionEaseOut = Ease.InFlash;

		/// <summary>
		/// Colors read from the Images in Awake; SetExpression restores them before each
		/// cross-fade.
		/// </summary>
		private Color charColor = Color.white;
		private Color swapCharColor = Color.white;

		/// <summary>
		/// Key of the last expression set; SetupCharacter clears it to null, so the next
		/// SetExpression animates for any key.
		/// </summary>
		private string expression;
		private DialogueCharacterConfiguration currentChar;
		private Sequence expressionSeq;

		public DialogueCharacterConfiguration CurrentChar
		{
			get
			{
				return this.currentChar;
			}
		}

		public Text CharName
		{
			get
			{
				return this.charName;
			}
		}

		public CanvasGroup CanvasGroup
		{
			get
			{
				return this.canvasGroup;
			}
		}

		void Awake()
		{
			this.charColor = this.charPortrait.color;
			// A new Material per Image, so tweening one portrait's _Fade or _Color leaves other
			// Images using this shader untouched.
			this.charPortrait.material = new Material(Shader.Find("UI/CustomDefault"));

			this.swapCharColor = this.swapCharPortrait.color;
			this.swapCharPortrait.material = new Material(Shader.Find("UI/CustomDefault"));
		}

		public void SetupCharacter(DialogueCharacterConfiguration portrait)
		{
			this.currentChar = portrait;
			if (this.currentChar != null)
			{
				// Portraits[0] is the starting expression for both Images; an Image whose sprite
				// is null is hidden.
				this.charPortrait.sprite = portrait.Portraits[0].ExpressionSprite;
				this.charPortrait.rectTransform.anchoredPosition = portrait.Portraits[0].Offset;
				this.charPortrait.gameObject.SetActive(this.charPortrait.sprite != null);

				this.swapCharPortrait.sprite = portrait.Portraits[0].ExpressionSprite;
				this.swapCharPortrait.rectTransform.anchoredPosition = portrait.Portraits[0].Offset;
				this.swapCharPortrait.gameObject.SetActive(this.swapCharPortrait.sprite != null);

				this.expression = null;
				if (this.charName != null)
				{
					this.charName.text = this.currentChar.CharacterName;
				}
			}
			else
			{
				HogLog.LogWarning("Received a null char in the SetupCharacter!", LogChannel.UI);
			}
		}

		public Image CharPortrait
		{
			get
			{
				return this.charPortrait;
			}
		}

		public void SetExpression(string expression, bool animate = true)
		{
			if(this.currentChar == null)
			{
				return;
			}

			// Linear search by ExpressionKey; a key with no match leaves the portrait as it is.
			for (int i = 0; i < this.currentChar.Portraits.Count; i++)
			{
				if (this.currentChar.Portraits[i].ExpressionKey.Equals(expression))
				{
					// Repeating the current key or passing animate false gives a zero duration, so
					// the swap still happens, only without a visible fade.
					var willAnimate = (expression != this.expression) && animate;
					this.expression = expression;
					if (this.expressionSeq != null)
					{
						// A running cross-fade is killed without finishing, so its swap callback
						// never runs; the resets below then show the sprite still in charPortrait.
						this.expressionSeq.Kill();
					}
					DOTween.Kill(this.charPortrait.material);
					DOTween.Kill(this.swapCharPortrait.material);

					this.charPortrait.color = this.charColor;
					this.charPortrait.material.SetFloat("_Fade", 1.0f);

					this.swapCharPortrait.color = this.swapCharColor;
					this.swapCharPortrait.material.SetFloat("_Fade", 0.0f);
					this.swapCharPortrait.sprite = currentChar.Portraits[i].ExpressionSprite;
					this.swapCharPortrait.rectTransform.anchoredPosition = currentChar.Portraits[i].Offset;

					// Half the fade duration per tween, played together; with fadeDuration 1.0
					// both tweens take 0.5 s.
					var duration = willAnimate ? this.fadeDuration / 2 : 0;
					var seq = this.expressionSeq = DOTween.Sequence();

					// fade other expression out
					seq.Join(this.charPortrait.material.DOFloat(0f, "_Fade", duration).SetEase(this.expressionEaseOut));

					// bring new expression in
					seq.Join(this.swapCharPortrait.material.DOFloat(1f, "_Fade", duration).SetEase(this.expressionEaseIn));

					// swap the expressions
					seq.AppendCallback(() =>
					{
						// Runs after both tweens end: charPortrait then holds the new sprite and
						// offset at full fade, and swapCharPortrait holds the old one hidden,
						// ready for the next change.
						Sprite cachedSprite = this.charPortrait.sprite;
						this.charPortrait.sprite = this.swapCharPortrait.sprite;
						this.swapCharPortrait.sprite = cachedSprite;

						var anchor = this.charPortrait.rectTransform.anchoredPosition;
						this.charPortrait.rectTransform.anchoredPosition = this.swapCharPortrait.rectTransform.anchoredPosition;
						this.swapCharPortrait.rectTransform.anchoredPosition = anchor;

						this.charPortrait.material.SetFloat("_Fade", 1.0f);
						this.swapCharPortrait.material.SetFloat("_Fade", 0.0f);

					});

					return;
				}
			}
		}

		public void Darken(Color color, float duration)
		{
			this.charPortrait.material.DOColor(color, "_Color", duration);
			this.swapCharPortrait.material.DOColor(color, "_Color", duration);

			// Tints both materials and fades the whole canvas group to 0 over the same duration;
			// Whiten fades it back to 1.
			this.CanvasGroup.DOFade(0.0f, duration);
		}

		public void Whiten(Color color, float duration)
		{
			this.charPortrait.material.DOColor(color, "_Color", duration);
			this.swapCharPortrait.material.DOColor(color, "_Color", duration);


			this.CanvasGroup.DOFade(1.0f, duration);
		}

		public void Flush()
		{
			this.charPortrait.sprite = null;
			this.swapCharPortrait.sprite = null;
		}

		/// <summary>
		/// Returns the scale applied to both Images, x = -1 when flipped, so the caller can store
		/// it.
		/// </summary>
		public Vector3 Flip(bool isFlipped)
		{
			var scaleX = new Vector3(1.0f, 1.0f, 1.0f);

			if (isFlipped)
			{
				scaleX = new Vector3(-1.0f, 1.0f, 1.0f);
			}

			this.swapCharPortrait.transform.localScale = scaleX;
			this.charPortrait.transform.localScale = scaleX;
			return scaleX;
		}

		public void CompleteRunningTweens()
		{
			// DOComplete(true) jumps material and canvas group tweens to their end values and runs
			// their callbacks.
			this.swapCharPortrait.material.DOComplete(true);
			this.charPortrait.material.DOComplete(true);
			this.CanvasGroup.DOComplete(true);
		}
	}
}

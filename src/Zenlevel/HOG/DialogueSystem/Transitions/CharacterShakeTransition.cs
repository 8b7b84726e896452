/*
 * Shakes the character portrait's position using DOTween's DOShakePosition with inspector-set
 * strength, vibrato, randomness, snapping and fade-out. By default the vibrato is 10 and the
 * randomness is 90.
 */
using UnityEngine;
using DG.Tweening;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.DialogueSystem.Transitions
{

	[CreateAssetMenu(fileName = "CharacterShakeTransition", menuName = "Configuration/DialogueTransitions/CharacterShakeTransition")]
	public class CharacterShakeTransition : ACharacterTransition {

		[SerializeField]
		public Vector3 Strength;

		[SerializeField]
		public bool Snapping;

		[SerializeField]
		public int Vibrato = 10;

		[SerializeField]
		public bool FadeOut = true;

		[SerializeField]
		public float Randomness = 90;

        

        public override Tween Animate(DialogueBoxComponent dialogueBoxComponent)
        {
			// The arguments follow the order DOShakePosition takes them: duration, strength,
			// vibrato, randomness, snapping, fadeOut.
			return dialogueBoxComponent.Character.CharPortrait.transform.DOShakePosition(Duration, Strength, Vibrato, Randomness, Snapping, FadeOut);
		}


	}
}

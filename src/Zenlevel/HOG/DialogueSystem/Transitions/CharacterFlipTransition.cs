/*
 * Mirrors the character portrait horizontally by tweening its X scale.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.DialogueSystem.Transitions {

	[CreateAssetMenu(fileName = "CharacterFlipTransition", menuName = "Configuration/DialogueTransitions/CharacterFlipTransition")]
	public class CharacterFlipTransition : ACharacterTransition
	{
		public enum Direction {
			None,
			Left,
			Right
		}

		public Direction Facing;

		public override Tween Animate(DialogueBoxComponent dialogueBoxComponent)
		{
			// Left tweens X scale to -1; Right and None both tween it to 1, so only Left flips the
			// portrait.
			return dialogueBoxComponent.Character.CharPortrait.transform.DOScaleX (Facing == Direction.Left? -1 : 1, Duration);
		}
	}
}

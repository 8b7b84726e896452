/*
 * Slides the dialogue box by Distance from where it is now, using an OutExpo ease over Duration.
 */
using UnityEngine;
using DG.Tweening;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.DialogueSystem.Transitions {
	
	[CreateAssetMenu(fileName = "CharacterMoveTransition", menuName = "Configuration/DialogueTransitions/CharacterMoveTransition")]
	public class CharacterMoveTransition : ACharacterTransition
	{
		public Vector3 Distance;

		public override Tween Animate(DialogueBoxComponent dialogueBoxComponent)
		{
			// The start position is read before activation and used as the base of the move.
			Vector3 originalPosition = dialogueBoxComponent.transform.localPosition;

			// we need to activate the object to apply the ui transform.
			dialogueBoxComponent.gameObject.SetActive(true);
            if(!dialogueBoxComponent.gameObject.activeSelf)
            {
                dialogueBoxComponent.gameObject.SetActive(true);
            }
			// The target is relative: from x = 100 with Distance (200, 0, 0), the box moves to x =
			// 300. Playing the transition again starts from wherever the box stopped.
			return dialogueBoxComponent.transform.DOLocalMove (originalPosition + Distance, Duration).SetEase (Ease.OutExpo);
		}
	}
}

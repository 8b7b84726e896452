/*
 * Fades the dialogue box's CanvasGroup to the alpha field over Duration. A new asset leaves alpha
 * at 0, so it fades the box out fully.
 */
using UnityEngine;
using DG.Tweening;
using Zenlevel.HOG.UI;

namespace Zenlevel.HOG.DialogueSystem.Transitions
{
    [CreateAssetMenu(fileName = "CharacterFadeTransition", menuName = "Configuration/DialogueTransitions/CharacterFadeTransition")]
    public class CharacterFadeTransition : ACharacterTransition
    {

        public float alpha;

        public override Tween Animate(DialogueBoxComponent dialogueBoxComponent)
        {
            return dialogueBoxComponent.CanvasGroup.DOFade(alpha, Duration);
        }
    }


}

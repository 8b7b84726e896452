/*
 * A ScriptableObject transition that scales and tints a dialogue box's character in or out.
 * Animate first activates the box and completes any tweens still running on the character and on
 * the box transform. It then snaps the box to its start scale and tweens it to the end scale,
 * while the character is darkened or whitened over the same Duration. Only the scale tween is
 * returned to the caller.
 */
using UnityEngine;
using DG.Tweening;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.UI;

namespace AZenlevel.HOG.DialogueSystem.Transitions
{
    [CreateAssetMenu(fileName = "CharacterFadeScaleTransition", menuName = "Configuration/DialogueTransitions/CharacterFadeScaleTransition")]
    public class CharacterFadeScaleTransition : ACharacterTransition
    {
        public bool Out;

        public float FadeScale = 0.75f;
        public float DefaultScale = 1f;

        public Color FadeColor = Color.gray;
        public Color DefaultColor = Color.white;

        public override Tween Animate(DialogueBoxComponent dialogueBoxComponent)
        {
            dialogueBoxComponent.gameObject.SetActive(true);

            // Completing the earlier tweens first ends them at their final values, so they cannot
            // keep driving scale or colour after the scale is reset below.
            dialogueBoxComponent.Character.CompleteRunningTweens();
            dialogueBoxComponent.transform.DOComplete(true);

            Tween fadeScale;

            // With the default fields, Out shrinks the box from 1 to 0.75 and tints it toward
            // gray; otherwise it grows from 0.75 to 1 and returns to white.
            if (Out)
            {
                dialogueBoxComponent.transform.localScale = new Vector3(DefaultScale, DefaultScale, DefaultScale);
                fadeScale = dialogueBoxComponent.transform.DOScale(FadeScale, Duration);
                dialogueBoxComponent.Character.Darken(FadeColor, Duration);
            }
            else
            {
                dialogueBoxComponent.transform.localScale = new Vector3(FadeScale, FadeScale, FadeScale);
                fadeScale = dialogueBoxComponent.transform.DOScale(DefaultScale, Duration);
                dialogueBoxComponent.Character.Whiten(DefaultColor, Duration);
            }

            return fadeScale;
        }

    }
}

/*
 * Unfolds or refolds this RectTransform as one DOTween sequence. Opening collapses the size to
 * zero, grows the width, then the height, then fades the content in. Closing fades the content
 * out, then shrinks the size to zero. The content is not interactable while the sequence plays.
 * Both paths restore the size from Awake when they finish.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// Popup unfold screen transition.
    /// 
    /// This component provides a basic fading unfold and refold animation inside the ScreenManager
    /// </summary>
    public class PopupUnfoldScreenTransition : ATransitionComponent {
        //elements
        [Header("Elements")]
        [SerializeField]
        private CanvasGroup contentCanvasGroup;
        [SerializeField]
        private RectTransform header;
        [SerializeField]
        private RectTransform footer;

        //settings
        [Header("Animation Config")]
        [SerializeField]
        private float duration = 0.5f;
        /// <summary>
        /// This is the share of duration spent on resizing. With duration 0.5, opening spends
        /// 0.1875 on width, 0.1875 on height and 0.125 on the fade, and closing spends 0.125 fading
        /// and 0.375 shrinking.
        /// </summary>
        [Range(0f, 1f)]
        private float percentForOpening = 0.75f;
        // indicates that the screen is being opened
        [SerializeField]
        private bool open;

        private Vector2 originalSize;
        private RectTransform owner;

        private void Awake()
        {
            this.owner = this.GetComponent<RectTransform>();
            // The size is captured once here, so layout changes made after Awake are overwritten
            // when either animation completes.
            this.originalSize = owner.sizeDelta;
        }

        public override void Animate(Transform target, Action callWhenFinished)
        {
            Sequence animationSequence = DOTween.Sequence();
            // This is turned back on in both completion handlers.
            this.contentCanvasGroup.interactable = false;

            if (this.open)
            {
                // open
                this.contentCanvasGroup.alpha = 0;
                // Starting from zero lets the first step grow only the width while the height
                // stays at 0.
                this.owner.sizeDelta = Vector2.zero;

                animationSequence.Append(this.owner.DOSizeDelta(
                    new Vector2(this.originalSize.x, 0),
                    this.duration * this.percentForOpening * 0.5f));

                animationSequence.Append(this.owner.DOSizeDelta(
                    this.originalSize,
                    this.duration * this.percentForOpening * 0.5f));

                animationSequence.Append(this.contentCanvasGroup.DOFade(
                    1,
                    this.duration * (1f - this.percentForOpening)));

                animationSequence.OnComplete(()=> {
                    this.contentCanvasGroup.interactable = true;
                    // Restoring the exact size removes any rounding left by the tween.
                    this.owner.sizeDelta = originalSize;
                    callWhenFinished.Invoke();
                });
            }
            else
            {
                // close
                animationSequence.Append(this.contentCanvasGroup.DOFade(
                    0,
                    this.duration * (1f - this.percentForOpening)));

                animationSequence.Append(this.owner.DOSizeDelta(
                    Vector2.zero,
                    this.duration * this.percentForOpening));

                animationSequence.OnComplete(()=> {
                    // Closing calls back before restoring size and interactivity, so the callback
                    // still sees the collapsed size.
                    callWhenFinished.Invoke();
                    this.contentCanvasGroup.interactable = true;
                    this.owner.sizeDelta = originalSize;
                });
            }
        }

        private System.Collections.IEnumerator SetAsLastSiblingRoutine()
        {
            yield return null;
            this.transform.SetAsLastSibling();
        }
    }
}

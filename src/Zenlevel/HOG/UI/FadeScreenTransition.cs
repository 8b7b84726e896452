/*
 * Fades this object's own CanvasGroup (the target argument is not used) from 0 to 1, or from 1 to
 * 0 when fadeOut is set. Each direction has its own ease, and the optional callback runs at the
 * end.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// Fade Animation component
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class FadeScreenTransition : ATransitionComponent {

        [SerializeField]
        private bool fadeOut;
        [SerializeField]
        private float duration = 0.5f;
        [SerializeField]
        private Ease easeIn = Ease.OutFlash;
        [SerializeField]
        private Ease easeOut = Ease.InFlash;

        private CanvasGroup canvasGroup;

        private void Awake()
        {
            this.canvasGroup = this.GetComponent<CanvasGroup>();
        }

        public override void Animate(Transform target, Action callWhenFinished)
        {
            // The start alpha is forced first, so the fade always covers the full range even if a
            // previous fade was cut off midway.
            this.canvasGroup.alpha = this.fadeOut ? 1 : 0;
            canvasGroup.DOFade(this.fadeOut ? 0 : 1, this.duration)
                .SetEase(this.fadeOut ? this.easeOut : this.easeIn)
                .OnComplete(()=> {
                    // The callback may be null here, so it is checked before the call.
                    if (callWhenFinished != null)
                    {
                        callWhenFinished.Invoke();
                    }
                });
        }
    }
}

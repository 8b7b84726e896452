using UnityEngine;
using DG.Tweening;
using System;

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// basic in and out animation of the change animation of the ScreenManager
    /// </summary>
	public class BasicScreenTransition : ATransitionComponent {

        public enum Position
        {
            None,
            Left,
            Right,
            Top,
            Bottom
        }

        [SerializeField]
        protected bool reverse = false;
        [SerializeField]
        protected bool doFade = false;
        [SerializeField]
        protected Position origin = Position.Left;
        [SerializeField]
        protected float duration = 0.5f;

        public Position Origin { get { return origin; } set { origin = value; } }

        public override void Animate(Transform target, Action callWhenFinished)
        {
            RectTransform rectTransform = target as RectTransform;

            // we want to place the rect transform one width or height of its own size away
            // for relative positioning based on the viewport
            Vector3 position = Vector3.zero;

            // The offset is one full width or height of the target itself, so the screen starts or
            // ends just outside its own area, e.g. a 1080 wide screen from Left starts at x =
            // -1080.
            switch (origin)
            {
                case Position.Left:
                    position = new Vector3(-rectTransform.rect.width, 0, 0);
                    break;
                case Position.Right:
                    position = new Vector3(rectTransform.rect.width, 0, 0);
                    break;
                case Position.Top:
                    position = new Vector3(0, rectTransform.rect.height, 0);
                    break;
                case Position.Bottom:
                    position = new Vector3(0, -rectTransform.rect.height, 0);
                    break;
            }
            // set initial as anchored position
            rectTransform.anchoredPosition = reverse ? Vector3.zero : position;

            // kill all related to this element to prevent stacking of animations
            // which would cause invalid behavior
            rectTransform.DOKill(false);
            // do tween
            rectTransform.DOAnchorPos(reverse ? position : Vector3.zero, duration, true)
                .OnComplete(()=> { callWhenFinished.Invoke(); })
                .SetUpdate(true);

            // The fade runs over half the slide time, e.g. 0.25s for a 0.5s slide, and it does not
            // delay the completion callback.
            if (doFade)
            {
                CanvasGroup cg = rectTransform.GetComponent<CanvasGroup>();

                if (cg == null)
                {
                    cg = rectTransform.gameObject.AddComponent<CanvasGroup>();
                }

                // The fade starts from the group's current alpha, which is never reset here.
                cg.DOFade(reverse ? 0f : 1f, duration * 0.5f);
            }
        }
    }
}

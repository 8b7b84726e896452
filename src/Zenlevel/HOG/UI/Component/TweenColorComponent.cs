/*
 * Pulses a MaskableGraphic's alpha back and forth in an endless yoyo tween, between its starting
 * color and alphaPercent. It starts each time the component is enabled while active is set, and
 * the tween is killed on disable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Component
{
    /// <summary>
    /// This component is designed to drive the TweenColor functions of the MaskableGraphics
    /// </summary>
    public class TweenColorComponent : MonoBehaviour
    {
        [SerializeField]
        private float duration;
        [SerializeField]
        private Ease ease;
        [Range(0, 1f)]
        [SerializeField]
        private float alphaPercent;
        [SerializeField]
        private bool active = false;
        [SerializeField]
        private MaskableGraphic targetGraphic;

        private Tween lastTween;

        public bool IsActive
        {
            get
            {
                return active;
            }

            // Changing this only takes effect at the next OnEnable, because the animation is
            // started only from there.
            set
            {
                this.active = value;
            }
        }

        private Color originalColor;
        private Color finalColor;

        private void Awake()
        {
            this.originalColor = this.targetGraphic.color;
            // Only the alpha is replaced and RGB is kept, so alphaPercent 0.3 on white gives (1,
            // 1, 1, 0.3).
            this.finalColor = new Color(originalColor.r, originalColor.g, originalColor.b, alphaPercent);
        }

        private void OnEnable()
        {
            this.DoAnimation();
        }

        private void DoAnimation()
        {
            if (this.active)
            {
                // Resetting first makes each run start from the color captured in Awake, not from
                // wherever an earlier tween left it.
                this.targetGraphic.color = this.originalColor;
                this.lastTween = this.targetGraphic.DOColor(this.finalColor, this.duration)
                    .SetEase(this.ease).SetLoops(-1, LoopType.Yoyo).OnComplete(DoAnimation);
            }
        }

        private void OnDisable()
        {
            this.lastTween.Kill(true);
        }
    }
}

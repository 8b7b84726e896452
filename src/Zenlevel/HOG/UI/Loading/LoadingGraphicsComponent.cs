/*
 * Drives a loading spinner. The inner circle turns every frame while it is active, and its sprite
 * swaps between a loading and a loaded image. An outer circle repeatedly grows from zero and fades
 * out while loading; when loading ends its tweens are killed and it fades away.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Loading
{
    public class LoadingGraphicsComponent : MonoBehaviour
    {
        [SerializeField]
        private Image growCircle;

        [SerializeField]
        private Image innerCircleLoading;

        [SerializeField]
        private Sprite loadingSprite;

        [SerializeField]
        private Sprite loadedSprite;

        /// <summary>
        /// Degrees per second on each axis, applied in Update.
        /// </summary>
        [SerializeField]
        private Vector3 rotateSpeed;

        [SerializeField]
        private float growDuration = 2;

        [SerializeField]
        private float growScale = 2;

        private Tweener growTween;
        private Tweener fadeTween;


        /// <summary>
        /// On true, the grow circle restarts from scale zero so each loop begins small. On false,
        /// the looping tweens are stopped before the short 0.2s fade, so they do not fight over the
        /// colour.
        /// </summary>
        public void SetIsLoading(bool isLoading)
        {
            growCircle.gameObject.SetActive(isLoading);
            innerCircleLoading.sprite = isLoading ? loadingSprite : loadedSprite;
            if (isLoading)
            {
                growCircle.transform.localScale = Vector3.zero;
                AnimateGrow();
            }
            else
            {
                StopAnimation();
                growCircle.DOColor(new Color(1, 1, 1, 0), 0.2f);
            }
        }

        private void Update()
        {
            // Uses unscaled time, so the spinner keeps turning when Time.timeScale is zero.
            if (innerCircleLoading.gameObject.activeSelf)
            {
                innerCircleLoading.transform.rotation =
                    Quaternion.Euler(innerCircleLoading.transform.rotation.eulerAngles +
                                     rotateSpeed*Time.unscaledDeltaTime);
            }
        }

        private void StopAnimation()
        {
            growTween.Kill();
            fadeTween.Kill();
        }

        private void AnimateGrow()
        {
            // SetLoops(-1) repeats without end, restarting each cycle. Over growDuration the
            // circle fades to clear white and scales to growScale.
            fadeTween = growCircle.DOColor(new Color(1, 1, 1, 0), growDuration).SetLoops(-1);
            growTween = growCircle.transform.DOScale(growScale, growDuration).SetLoops(-1);

        }
 
        
    }
}

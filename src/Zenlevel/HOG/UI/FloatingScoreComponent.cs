/*
 * Floating score text that configures itself once, rises while fading, and then removes itself.
 * Start reads ScoreType to choose the text colour and which glow is shown, then fades the canvas
 * group and moves the text. The whole object is destroyed when the move ends, and ScoreType must
 * be set before the component's first frame to take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zenlevel.HOG.UI
{
    public class FloatingScoreComponent : MonoBehaviour
    {
        public enum FloatingTextType
        {
            None,
            Pick,
            Miss
        }

        [SerializeField]
        private Text scoreText;
        [SerializeField]
        private RectTransform pickGlow;
        [SerializeField]
        private RectTransform missGlow;  
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private float duration = 0.5f;
        [SerializeField]
        private float distance = 20;
        [SerializeField]
        protected FloatingTextType scoreType = FloatingTextType.Pick;
        [SerializeField]
        private Color pickColor = Color.green;
        [SerializeField]
        private Color missColor = Color.red;

        public FloatingTextType ScoreType
        {
            get { return scoreType; }
            set { this.scoreType = value; }
        }

        public string Value
        {
            set
            {
                scoreText.text = value;
            }
        }

        void Start()
        {
            // Miss colours the text plain red, Pick uses pickColor with the pick glow, and None
            // falls to the default branch with missColor and the miss glow.
            switch (ScoreType)
            {
                case FloatingTextType.Miss:
                    scoreText.color = Color.red;
                    pickGlow.gameObject.SetActive(false);
                    missGlow.gameObject.SetActive(true);
                    break;

                case FloatingTextType.Pick:
                    scoreText.color = pickColor;
                    pickGlow.gameObject.SetActive(true);
                    missGlow.gameObject.SetActive(false);
                    break;

                default:
                    scoreText.color = missColor;
                    pickGlow.gameObject.SetActive(false);
                    missGlow.gameObject.SetActive(true);
                    break;
            }

            // The fade starts halfway and lasts the other half, so with the default 0.5 s the text
            // is fully visible for 0.25 s and is gone as the move ends.
            canvasGroup.DOFade(0, duration / 2).SetDelay(duration / 2);
            // The target height is the root's local y plus distance, applied to the text's own
            // local position.
            scoreText.transform.DOLocalMoveY(transform.localPosition.y + distance, duration).OnComplete(
                ()=>
            {
                Destroy(gameObject);
            });
        }


    }
}

/*
 * Drives a combo bar widget. A non-interactive slider set to the range 0 to 100 shows progress,
 * and a text shows the multiplier with an "x" suffix. The bar background colour and the canvas
 * group are open to callers. SetComboInfo also resizes the bar through an optional LayoutElement
 * on the same object, so the bar gets narrower as the size percent grows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
    public class ComboBarComponent : MonoBehaviour
    {
        [SerializeField]
        protected Slider slider;
        [SerializeField]
        protected Text comboSizeText;
        [SerializeField]
        protected CanvasGroup canvasGroup;
        [SerializeField]
        protected Image barBg;

        [SerializeField]
        private Vector2 minMaxWidth;

        public Color ComboColor
        {
            get { return barBg.color; }
            set { barBg.color = value; }
        }

        public CanvasGroup CanvasGroup
        {
            get { return canvasGroup; }
        }

        protected void Start()
        {
            slider.minValue = 0;
            slider.maxValue = 100;
            slider.interactable = false;
        }

        public void SetPercent(float percent)
        {
            slider.value = percent;
        }

        public void SetComboInfo(float comboMultiplier, float comboSizePercent)
        {
            comboSizeText.text = comboMultiplier.ToString() + "x";

            LayoutElement layout = GetComponent<LayoutElement>();
            if (layout != null)
            {
                // The lerp runs from the maximum width (y) to the minimum width (x). With
                // minMaxWidth (100, 300), percent 0 gives 300 and percent 1 gives 100, and
                // Mathf.Lerp clamps percent to the range 0 to 1.
                float width = Mathf.Lerp(minMaxWidth.y, minMaxWidth.x, comboSizePercent);
                layout.minWidth = width;
                layout.preferredWidth = width;
            }
        }
    }
}

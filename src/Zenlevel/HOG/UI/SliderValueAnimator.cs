using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Zenlevel.HOG.UI {
    /// <summary>
	/// Slider value animator.
	/// 
	/// This component allows to adjust slider values from a starting point and
	/// supports adjustment animation
	/// </summary>
	[RequireComponent(typeof(Slider))]
	public class SliderValueAnimator : MonoBehaviour {

		private Slider slider;
		public Slider Slider { 
			get 
			{
                if (this.slider == null)
                {
                    this.slider = this.GetComponent<Slider>();
                }
                return this.slider;
            }

        }

        [SerializeField]
        private float duration = 2f;
        public float Duration { get { return this.duration; } set { this.duration = value; } }

        /// <summary>
        /// Callback when animation finishes
        /// </summary>
        public Action CompleteAnimation;

        // Use this for initialization
        void Awake()
        {
            this.slider = this.GetComponent<Slider>();
        }

        /// <summary>
        /// starts the scroll to a certain value
        /// </summary>
        /// <param name="value">target value</param>
        public void SetValue(float value, float from = 0f)
        {
            // A new value cancels any count in progress; CompleteAnimation is not raised for the
            // cancelled one.
            this.StopAllCoroutines();

            // Coroutines cannot start on an inactive object, so the value is set directly and no
            // completion callback fires.
            if (!this.gameObject.activeInHierarchy)
            {
                this.Slider.value = value;
                return;
            }

            if (this.duration > 0f)
            {
                StartCoroutine(this.Animate(value, from));
            }
            else
            {
                this.Slider.value = value;

                if (this.CompleteAnimation != null)
                {
                    this.CompleteAnimation();
                }
            }
        }

        /// <summary>
        /// do the animation of the counting to a certain value
        /// </summary>
        /// <returns>The animate.</returns>
        private IEnumerator Animate(float value, float from)
        {
            // The rate is chosen so the full change takes duration seconds, e.g. 0 to 50 over 2s
            // moves 25 per second.
            float step = (value - from) / this.duration;
            float score = from;

            while (score != value)
            {
                // The clamp bounds are the start and the target, so a count in either direction
                // stops on the target. The loop ends only when score equals value
                // exactly, which the clamp reaches by landing on a bound.
                score = Mathf.Clamp(score + step * Time.deltaTime, value < from ? value : from, value < from ? from : value);
                this.Slider.value = score;
                yield return null;
            }

            if (this.CompleteAnimation != null)
            {
                this.CompleteAnimation();
            }
        }
    }
}

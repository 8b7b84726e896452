using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Zenlevel.HOG.UI {
	
	/// <summary>
	/// A component that allows for counting from a starting point to an target
	/// And supports callbacks. 
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class TextValueAnimator : MonoBehaviour {

		//text component
		private Text text;
		public Text Text { 
			get 
			{
                if (this.text == null)
                {
                    this.text = GetComponent<Text>();
                }
                return this.text;
            }

        }

        //duration in seconds
        [SerializeField]
        private float duration = 2f;
        //an optional format string eg. F2.
        [SerializeField]
        private string format = "0";
        //an optional extra character to append to the end of the counter - default nothing
        [SerializeField]
        private string extraTrailingCharacter;

        public float Duration { get { return this.duration; } set { this.duration = value; } }
        public string Format { get { return this.format; } set { this.format = value; } }
        
        // listen for changes
        public Action CompleteAnimation;

        // Use this for initialization
        void Awake()
        {
            this.text = GetComponent<Text>();
        }

        /// <summary>
        /// do the animation of the counting to a certain value
        /// </summary>
        /// <returns>The animate.</returns>
        private IEnumerator Animate(float value, float from)
        {
            float step = (value - from) / this.duration;
            float score = from;
            // Equal values skip the loop but still raise CompleteAnimation.
            if (value != from){
	            while (score != value) {
	                // The bounds span from and value, so the loop ends when
	                // the clamp lands on value exactly.
	                score = Mathf.Clamp(score + step * Time.deltaTime, value < from ? value : from, value < from ? from : value);
	                // The trailing character is appended only while animating. SetValue's direct
	                // paths write the bare number.
	                this.Text.text = score.ToString(this.format) + extraTrailingCharacter;
	                yield return null;
	            }
	        }

            if (this.CompleteAnimation != null)
            {
                this.CompleteAnimation();
            }
        }

        /// <summary>
        /// starts the scroll to a certain value
        /// </summary>
        /// <param name="value">target value</param>
        public void SetValue(float value, float from = 0f)
        {
            this.StopAllCoroutines();

            if (!this.gameObject.activeInHierarchy)
            {
                // An inactive object gets the final text at once and no completion callback.
                this.Text.text = value.ToString(this.format);
                return;
            }

            if (this.duration > 0f)
            {
                StartCoroutine(this.Animate(value, from));
            }
            else
            {
                this.Text.text = value.ToString(this.format);

                if (this.CompleteAnimation != null)
                {
                    this.CompleteAnimation();
                }
            }
        }
    }
}

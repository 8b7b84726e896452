/*
 * Animates an Image's fill amount from a start value to a target over Duration seconds, then
 * invokes CompleteAnimation. SetValue stops any running animation first. It sets the fill at once
 * when the object is inactive or Duration is not positive.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Timer;

namespace Source.Zenlevel.HOG.UI.Component
{
	[RequireComponent(typeof(Image))]
	public class ImageFillAnimator : MonoBehaviour
	{
		[SerializeField]
		private float duration = 2f;
		
		private Image image;

		public Action CompleteAnimation;

		public float Duration
		{
			get{return duration;}
			set{duration = value;}
		}
		
		public Image Image
		{
			get
			{
				if(image==null)
				{
					image = GetComponent<Image>();
				}
				return image;
			}
		}

		private void Awake()
		{
			image = GetComponent<Image>();
		}

		public void SetValue(float value, float from = 0f)
		{
			StopAllCoroutines();
			
			if (!gameObject.activeInHierarchy)
			{
				Image.fillAmount = value;
				return;
			}

			if (Duration > 0f)
			{ 
				StartCoroutine(Animate(value, from));
			}
			else
			{
				Image.fillAmount = value;

				if(CompleteAnimation!=null)
				{
					CompleteAnimation();
				}
			}	
		}

		private IEnumerator Animate(float value, float from)
		{
			// Rate per second, e.g. 0 to 1 over 2 s gives 0.5. The clamp to the range between from
			// and value lets score land exactly on value, which ends the loop.
			float step = (value - from) / duration;

			float score = from;
			while (score != value)
			{
				score = Mathf.Clamp(score + step * Time.deltaTime * TimerManager.TimeScale, value < from ? value : from, value < from ? from : value);

				Image.fillAmount = score; 

				yield return null;
			}

			if(CompleteAnimation!=null)
			{
				CompleteAnimation();
			}
			
		}
	}	
}

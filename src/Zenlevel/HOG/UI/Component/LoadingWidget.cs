/*
 * Runs an endless DOTween sequence that passes full opacity from one image to the next. Each step
 * fades the current image to 0.2 while the next fades to 1, and the last image hands back to the
 * first. With three images and a duration of 0.25, a cycle takes 0.75 s. At least two images are
 * needed, and OnDestroy kills the loop.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Component
{
	public class LoadingWidget : MonoBehaviour
	{
		private Sequence animation;

		[SerializeField]
		private Image[] images;

		[SerializeField]
		private float duration = 0.25f;

		private void Start()
		{
			animation = DOTween.Sequence();

			animation.SetLoops(-1);

			for(int i=0; i<images.Length;i++)
			{
				if(i>0)
				{
					images[i].color = new Color(images[i].color.r,images[i].color.g,images[i].color.b,0.2f);
					animation.Append(images[i].DOFade(0.2f,duration));

					if(i<images.Length-1)
					{
						animation.Join(images[i+1].DOFade(1f,duration));
					}
					else
					{
						animation.Join(images[0].DOFade(1f,duration));
					}
				}
				else
				{
					animation.Append(images[i].DOFade(0.2f,duration));
					animation.Join(images[i+1].DOFade(1f,duration));
				}
			}
			
			animation.Play();
		}

		private void OnDestroy()
		{
			animation.Kill();
			animation = null;
		}
	}
}

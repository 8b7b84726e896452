/*
 * Holds the Image, label Text and CanvasGroup of a dialogue content element; each getter falls
 * back to GetComponent on this object when the serialized reference is empty and caches what it
 * finds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	[RequireComponent(typeof(Image))]
	public class DialogueContentComponent : MonoBehaviour
	{
		[SerializeField]
		private Image image;

		[SerializeField]
		private CanvasGroup canvasGroup;

		[SerializeField]
		private Text label;

		public Image Image
		{
			get
			{
				if (image == null)
				{
					image = GetComponent<Image>();
				}
				return image;
			}
		}

		public Text Label
		{
			get
			{
				if (label == null)
				{
					label = GetComponent<Text>();
				}
				return label;
			}
		}

		public CanvasGroup CanvasGroup
		{
			get
			{
				if (canvasGroup == null)
				{
					canvasGroup = GetComponent<CanvasGroup>();
				}
				return canvasGroup;
			}
		}

		public void Flush()
		{
			// This uses the Image getter, so it also clears the sprite of the fallback component.
			this.Image.sprite = null;
		}
	}
}

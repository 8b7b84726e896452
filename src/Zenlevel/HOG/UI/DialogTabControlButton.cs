/*
 * A tab button with a label that can be locked. Lock disables the Button component and tints its
 * image with lockedColor; Unlock only re-enables the Button component and leaves the image color
 * as it is.
 */
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using Zenlevel.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Image))]
	public class DialogTabControlButton : MonoBehaviour
	{
		private Button button;

		[SerializeField]
		private Text label;

		[SerializeField]
		private Color lockedColor = Color.grey;

		private int id;

		public Text Label
		{
			get
			{
				return label;
			}
		}

		public Button Button
		{
			get
			{
				if(button==null)
				{
					button = GetComponent<Button>();
				}

				return button;
			}
		}

		private void Awake()
		{
			button = GetComponent<Button>();
		}


		public void Lock()
		{
			Button.enabled = false;
			Button.image.color = lockedColor;
		}

		public void Unlock()
		{
			Button.enabled = true;
		}
	}
}

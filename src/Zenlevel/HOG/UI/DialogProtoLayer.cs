namespace Zenlevel.HOG.UI
{
	using UnityEngine;

	/// <summary>
	/// Holds the popups. A darkening background lies right below the topmost shown popup while any
	/// is shown.
	/// </summary>
	public class DialogProtoLayer : MonoBehaviour
	{
		[SerializeField]
		private GameObject darkenBgObject;

		public void AddScreen(Transform screenTransform)
		{
			screenTransform.SetParent(this.transform, false);
		}

		/// <summary>
		/// Called before a popup shows; the popup then moves above the background.
		/// </summary>
		public void DarkenBG()
		{
			this.darkenBgObject.SetActive(true);
			this.darkenBgObject.transform.SetAsLastSibling();
		}

		public void RefreshDarken()
		{
			Transform topScreen = null;
			for (int i = this.transform.childCount - 1; i >= 0 && topScreen == null; i--)
			{
				Transform child = this.transform.GetChild(i);
				if (child.gameObject.activeSelf && child != this.darkenBgObject.transform)
				{
					topScreen = child;
				}
			}

			this.darkenBgObject.SetActive(topScreen != null);
			if (topScreen != null)
			{
				this.darkenBgObject.transform.SetAsLastSibling();
				topScreen.SetAsLastSibling();
			}
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI {
	/// <summary>
	/// This component is placed inside of a scroll rect component and is used to scale
	/// the content of the scrollect base on the currently focused object
	/// </summary>
	[AddComponentMenu("Zenlevel/ScrollContentScaler")]
	[RequireComponent (typeof(ScrollRect))]
	public class ScrollContentScaler : MonoBehaviour {
		protected ScrollRect scrollRect;

		public ScrollRect ScrollRect {
			get {
				if (scrollRect == null) {
					scrollRect = this.GetComponent<ScrollRect> ();
				}
				return scrollRect;
			}
			private set {
				scrollRect = value;
			}
		}

		/// <summary>
		/// The scale factor of the scaler (use this value with the distance between viewport and element)
		/// </summary>
		[SerializeField]
		protected float scaleFactor = 1f;
		/// <summary>
		/// minimum value for scaling
		/// </summary>
		[SerializeField]
		protected float minScale = 0.5f;
		/// <summary>
		/// maximum value for scaling
		/// </summary>
		[SerializeField]
		protected float maxScale = 1f;

		void Start () {
		}

		// Update is called once per frame
		void Update () {
			for (int i = 0; i < this.ScrollRect.content.childCount; i++)
			{
				RectTransform child = this.ScrollRect.content.GetChild(i) as RectTransform;
				// World positions are compared on the scroll axis only, so the other axis never
				// affects the scale.
				float p = this.ScrollRect.horizontal ? child.position.x : child.position.y;
				float v = this.ScrollRect.horizontal ? (this.ScrollRect.transform as RectTransform).position.x : (this.ScrollRect.transform as RectTransform).position.y;

				// The scale drops by scaleFactor per 100 world units from the scroll rect's
				// centre, then is clamped. With factor 1 and max 1, a child 30 units away gets
				// 0.7, and one 80 units away gets minScale 0.5.
				float scale = Mathf.Clamp(this.maxScale - (Mathf.Abs(v - p) / 100f) * scaleFactor, this.minScale, this.maxScale);

				// set scale
				child.localScale = new Vector3(scale, scale, 1);
			}
		}

	}
}

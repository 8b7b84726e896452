using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zenlevel.HOG.UI {

	[RequireComponent (typeof(ScrollRect))]
	[AddComponentMenu("Zenlevel/ScrollRectManager") ]
	public class ScrollRectManager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		public delegate void OnChange(int index);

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

		/// snap to the objects
		[SerializeField]
		protected bool snap;
		/// Loop snap to the objects
		[SerializeField]
		protected bool loop;
		/// entry index for startup
		[SerializeField]
		protected int startingIndex = 0;
		/// holds the position of each child
		protected List<Vector3> positions;
		/// lerping target scroll position
		protected Vector3 lerpTarget;
		/// internal lerping check
		protected bool lerp;
		/// start position for dragging snapping
		protected Vector3 start;

		/// holds the currently selected index
		private int index = 0;
		public int Index { get { return index; } }

		/// <summary>
		/// The snapping speed when moving the scroll rect to
		/// the clossest element
		/// </summary>
		[SerializeField]
		protected float scrollSpeed = 10;
		/// <summary>
		/// The elements stickyness.
		/// This influences the switching of the closest element.
		/// </summary>
		[Range(0.1f, 1f)]
		[SerializeField]
		protected float stickness = 1f;

		// listener for current index
		public OnChange OnChangeDelegate;

		// Use this for initialization
		void Start ()
		{
			// disable interia
			if (this.snap) {
				this.ScrollRect.inertia = false;
			}

			this.lerp = false;
			//list positions
			if (this.snap)
			{
				this.SavePositions();
			}

			if (this.ScrollRect.content.childCount > 1) {
				if (ScrollRect.horizontal)
				{
					// startingIndex is zero-based like the child index: with 5 children, index 2
					// gives 0.5.
					this.ScrollRect.horizontalNormalizedPosition = (float)(this.startingIndex) / (float)(this.ScrollRect.content.childCount - 1);
				}
				else if (ScrollRect.vertical)
				{
					this.ScrollRect.verticalNormalizedPosition = (float)(this.startingIndex) / (float)(this.ScrollRect.content.childCount - 1);
				}
			}
		}

		private void OnEnable()
		{
			this.ScrollRect = this.GetComponent<ScrollRect> ();
			this.lerp = false;
			// More than one child is required because the divisor childCount - 1 is zero with a
			// single child.
			if (this.ScrollRect.content.childCount > 1)
			{
				//list positions
				if (this.snap)
				{
					this.SavePositions();
				}

				// update normalized position
				if (ScrollRect.horizontal)
				{
					this.ScrollRect.horizontalNormalizedPosition = (float)(this.startingIndex) / (float)(this.ScrollRect.content.childCount - 1);
				}
				else if (ScrollRect.vertical)
				{
					this.ScrollRect.verticalNormalizedPosition = (float)(this.startingIndex) / (float)(this.ScrollRect.content.childCount - 1);
				}
			}
		}

		/// <summary>
		/// Saves the positions of each child element.
		/// This list is use for the snapping and scrolling
		/// </summary>
		private void SavePositions()
		{
			//positions;
			this.positions = new List<Vector3>();

			// Setting the normalized position for each child moves the content. The resulting
			// content localPosition is stored, so positions[i] is the offset that shows child i.
			// The content is left at the last child.
			if (this.ScrollRect.content.childCount > 0)
			{
				for (int i = 0; i < this.ScrollRect.content.childCount; i++)
				{
					if (this.ScrollRect.horizontal)
					{
						this.ScrollRect.horizontalNormalizedPosition = (float)(i) / Mathf.Max(1, this.ScrollRect.content.childCount - 1);
						this.positions.Add(this.ScrollRect.content.localPosition);
					}
					if (this.ScrollRect.vertical)
					{
						this.ScrollRect.verticalNormalizedPosition = (float)(i) / Mathf.Max(1, this.ScrollRect.content.childCount - 1);
						this.positions.Add(this.ScrollRect.content.localPosition);
					}
				}
			}
		}

		public void ScrollLeft()
		{
			this.index--;
			this.lerp = false;

			// rewind
			if (this.index < 0)
			{
				// Stepping below zero wraps to the last child when looping, otherwise it stays at
				// the first.
				this.index = loop ? this.ScrollRect.content.childCount - 1 : 0;
			}

			this.ScrollTo(this.index);
		}

		public void ScrollRight()
		{
			this.index++;
			this.lerp = false;

			// rewind
			if (this.index >= this.ScrollRect.content.childCount)
			{
				// Stepping past the end wraps to the first child when looping, otherwise it stays
				// at the last.
				this.index = loop ? 0 : this.ScrollRect.content.childCount - 1;
			}

			this.ScrollTo(this.index);
		}

		public void FocusOnElement(RectTransform element, float time = 0f)
		{
			// strip current velocity
			this.ScrollRect.velocity = Vector2.zero;

			Vector3[] viewport = new Vector3[4];
			Vector3[] rect = new Vector3[4];
			Vector3[] content = new Vector3[4];

			var tmpViewport = this.ScrollRect.viewport;
			var tmpContent = this.ScrollRect.content;

			tmpViewport.GetWorldCorners(viewport);
			element.GetWorldCorners(rect);
			tmpContent.GetWorldCorners(content);

			Vector2 half = (Vector2)(rect[2] - rect[0]) / 2f;
			Vector2 o1 = (Vector2)tmpViewport.position;
			Vector2 o2 = (Vector2)element.position;

			// This is the world offset from the viewport pivot to the element pivot, shifted by
			// half the element's size.
			Vector3 displacement = o2 - o1 + half;

			// vertical scroll clamping
			if (!ScrollRect.horizontal)
			{
				displacement.x = 0;

				// clamp by top
				Vector3 diff = content[2] - displacement;
				if (diff.y > viewport[2].y)
				{
					displacement.y += Mathf.Abs(viewport[2].y - diff.y);
				}
				else
				{
					// clamp by bottom
					diff = content[0] - displacement;
					if (diff.y < viewport[0].y)
					{
						displacement.y -= Mathf.Abs(viewport[0].y - diff.y);
					}
				}
			}

			if (!ScrollRect.vertical)
			{
				displacement.y = 0;

				Vector3 diff = content[0] - displacement;
				if (diff.x > viewport[0].x)
				{
					displacement.x += Mathf.Abs(viewport[0].x - diff.x);
				}
				else
				{
					// clamp by bottom
					diff = content[2] - displacement;
					if (diff.x < viewport[2].x)
					{
						displacement.x -= Mathf.Abs(viewport[2].x - diff.x);
					}
				}
			}

			// update content focus
			Vector3 focusPos = tmpContent.position - displacement;

			// no delay, just set it
			if (time == 0 || !gameObject.activeInHierarchy)
			{
				this.ScrollRect.content.position = focusPos;
			}
			else
			{
				StartCoroutine(this.FocusRoutine(focusPos, time));
			}
		}

		private System.Collections.IEnumerator FocusRoutine(Vector3 targetPos, float time)
        {
			float elapsedTime = 0.0f;

            while (elapsedTime < time)
            {
	            // Each frame lerps from the current position, so motion eases out and may not
	            // quite reach the target before time runs out.
	            Vector3 pos = Vector3.Lerp(this.ScrollRect.content.position, targetPos, (elapsedTime / time));

				this.scrollRect.content.position = pos;
				elapsedTime += Time.deltaTime;

				yield return null;
            }
		}

		/// <summary>
		/// smooth scrolls to the element with given index
		/// </summary>
		/// <param name="index">index value</param>
		/// <param name="time">time in seconds.</param>
		public void ScrollTo(int index, float time = 0f)
		{
			// The delegate gets the zero-based index. Below, index becomes one-based, so index - 1
			// is used for the normalized value.
			this.index = index;
			if (this.OnChangeDelegate != null)
			{
				this.OnChangeDelegate(this.index);
			}
			index += 1;

			if (this.ScrollRect == null)
			{
				this.ScrollRect = this.GetComponent<ScrollRect> ();
			}

			// An out-of-range index returns silently, but the stored index and the delegate call
			// are already updated.
			if (index > this.ScrollRect.content.childCount)
			{
				return;
			}

			// The layout is rebuilt first so normalized positions match the current content size.
			Canvas.ForceUpdateCanvases();
			if (ScrollRect.content.childCount > 1) {
				if (time > 0) {
					float norm = (float)(index - 1) / (float)(this.ScrollRect.content.childCount - 1);
					this.StartCoroutine (this.ScrollTo (norm, time));
				} else {
					if (ScrollRect.horizontal) {
						this.ScrollRect.horizontalNormalizedPosition = (float)(index - 1) / (float)(this.ScrollRect.content.childCount - 1);
					} else if (ScrollRect.vertical) {

						this.ScrollRect.verticalNormalizedPosition = (float)(index - 1) / (float)(this.ScrollRect.content.childCount - 1);
					}
				}
			}
		}

		private System.Collections.IEnumerator ScrollTo(float targetPos, float time)
		{
			float elapsedTime = 0.0f;
			while (elapsedTime < time)
			{
				if (this.ScrollRect.horizontal)
				{
					// Like FocusRoutine, this lerps from the current value each frame, which gives
					// an ease-out that may stop short of the target.
					this.ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(this.ScrollRect.horizontalNormalizedPosition, targetPos, (elapsedTime / time));
				}
				else if (this.ScrollRect.vertical)
				{
					this.ScrollRect.verticalNormalizedPosition = Mathf.Lerp(this.ScrollRect.verticalNormalizedPosition, targetPos, (elapsedTime / time));
				}
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}

		void Update ()
		{
			// interpolate to snap position
			if (this.lerp)
			{
				// This is a frame-rate scaled exponential approach. It stops once the content is
				// within 0.001 units of the target.
				this.ScrollRect.content.localPosition = Vector3.Lerp(this.ScrollRect.content.localPosition, this.lerpTarget, this.scrollSpeed * Time.deltaTime);
				if (Vector3.Distance(this.ScrollRect.content.localPosition, this.lerpTarget) < 0.001f)
				{
					this.lerp = false;
				}
			}
		}
		#region IEndDragHandler implementation
		/// <summary>
		/// Raises the end drag event.
		/// </summary>
		/// <param name="data">Data.</param>
		public void OnEndDrag (PointerEventData data)
		{
			if (!this.snap) {
				return;
			}

			// The drag direction is taken from the start position stored in OnBeginDrag, and left
			// means the content moved in positive x or y.
			Vector3 change = this.start - this.ScrollRect.content.localPosition;
			bool left;
			if (this.ScrollRect.horizontal) {
				this.lerp = true;
				left = change.x < 0;
				change.y = 0;
				this.lerpTarget = this.FindClosestFrom(this.ScrollRect.content.localPosition, left, this.positions);
			} else if (this.ScrollRect.vertical)
			{
				this.lerp = true;
				left = change.y < 0;
				change.x = 0;
				this.lerpTarget = this.FindClosestFrom(this.ScrollRect.content.localPosition, left, this.positions);
			}
		}
		#endregion

		#region IBeginDragHandler implementation
		/// <summary>
		/// Raises the begin drag event.
		/// </summary>
		/// <param name="data">Data.</param>
		public void OnBeginDrag (PointerEventData data)
		{
			if (!this.snap) {
				return;
			}

			this.start = this.ScrollRect.content.localPosition;
			// Positions are captured again on every drag start, so children added since startup
			// are included.
			this.SavePositions();
		}
		#endregion

		#region IDragHandler implementation
		/// <summary>
		/// Raises the drag event.
		/// </summary>
		/// <param name="data">Data.</param>
		public void OnDrag (PointerEventData data)
		{
			if (!this.snap) {
				return;
			}

			// Any drag cancels a running snap so the user keeps control.
			this.lerp = false;
		}
		#endregion

		/// <summary>
		/// Finds the closest snapping element base on the stikyness parameter
		/// </summary>
		/// <returns>The closest from.</returns>
		/// <param name="start">Start.</param>
		/// <param name="left">If set to <c>true</c> left.</param>
		/// <param name="positions">Positions.</param>
		private Vector3 FindClosestFrom(Vector3 start, bool left, List<Vector3> positions)
		{
			Vector3 result = Vector3.zero; 
			float distance = Mathf.Infinity;

			int iterator = 0;
			int closestIndex = 0;
			int currentIndex = 0;

			while (iterator < positions.Count)
			{
				// A candidate is accepted by its raw distance, but the distance stored for the
				// next comparisons is biased. So the result depends on list order.
				if (Vector3.Distance(start, positions[currentIndex]) < distance)
				{
					Vector3 diff = positions[currentIndex];
					// apply that value sinc the element may be to the big to scroll to
					if (this.ScrollRect.horizontal)
					{
						float toAdd = (this.ScrollRect.content.transform.GetChild(currentIndex) as RectTransform).rect.width;
						// With stickiness 1 there is no bias. With 0.5, half the child's width
						// pushes the comparison point in the drag direction.
						toAdd *= Mathf.Abs(this.stickness - 1);
						diff.x += left ? -toAdd : toAdd;
					}
					else
					{
						float toAdd = (this.ScrollRect.content.transform.GetChild(currentIndex) as RectTransform).rect.height;
						toAdd *= Mathf.Abs(this.stickness - 1);
						diff.y += left ? -toAdd : toAdd;
					}

					distance = Vector3.Distance(start, diff);

					result = positions[currentIndex];
					closestIndex = iterator;
				}

				iterator++;
				currentIndex++;
			}

			// The delegate fires only when the snapped index actually changes.
			if (closestIndex != this.index)
			{
				this.index = closestIndex;
				if (this.OnChangeDelegate != null)
				{
					this.OnChangeDelegate(this.index);
				}
			}

			return result;
		}
	}
}

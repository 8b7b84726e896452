/*
 * Turns the left mouse button into drag events by polling Input each frame. A press fires
 * OnBeginDragDelegate with Direction.None. Every held frame, the press frame included, fires
 * OnDragDelegate with the move since the last frame. The release fires OnSwipeDelegate when the
 * whole move is long enough, then OnEndDragDelegate. Each event's distance is the squared length
 * of its delta in screen pixels.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	public class DragEventTrigger : MonoBehaviour
	{
		[StructLayout(LayoutKind.Sequential, Size = 1)]
		public struct DragEvent
		{
			public enum Direction
			{
				None,
				Left,
				Right,
				Up,
				Down
			}

			public DragEvent(DragEvent.Direction direction, float distance)
			{
				this.direction = direction;
				this.distance = distance;
			}

			public DragEvent.Direction direction
			{
				get;
				private set;
			}

			public float distance
			{
				get;
				private set;
			}
		}

		public delegate void OnBeginDrag(DragEventTrigger.DragEvent data);

		public delegate void OnDrag(DragEventTrigger.DragEvent data);

		public delegate void OnEndDrag(DragEventTrigger.DragEvent data);

		public delegate void OnSwipe(DragEventTrigger.DragEvent data);

		public DragEventTrigger.OnBeginDrag OnBeginDragDelegate;

		public DragEventTrigger.OnEndDrag OnEndDragDelegate;

		public DragEventTrigger.OnDrag OnDragDelegate;

		public DragEventTrigger.OnSwipe OnSwipeDelegate;

		/// <summary>
		/// This is compared with a squared distance, so 10 means a swipe must exceed about 3.16
		/// pixels.
		/// </summary>
		[SerializeField]
		protected float threshold = 10f;

		private Vector3 lastPosition = Vector3.zero;
		
		private bool dragging;

		private Vector3 dragStartPosition = Vector3.zero;

		private void Start()
		{
			this.dragging = false;
		}

		private void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (!this.dragging)
				{
					this.lastPosition = Input.mousePosition;
				}
				// The branch runs on the press frame only; the drag lasts while the button stays
				// held and EndDrag fires on release.
				this.dragStartPosition = Input.mousePosition;
				this.BeginDrag(Input.mousePosition);
				this.dragging = true;
			}
			else if (this.dragging && !Input.GetMouseButton(0))
			{
				this.dragging = false;
				// The delta is start minus current, so it points opposite to the pointer's
				// movement.
				this.EndDrag(this.dragStartPosition - Input.mousePosition);
			}
			if (this.dragging)
			{
				// On the press frame lastPosition equals the current position, so this first
				// OnDrag carries a zero delta and reads as Left.
				this.Drag(this.lastPosition - Input.mousePosition);
			}
			this.lastPosition = Input.mousePosition;
		}

		protected void Drag(Vector3 delta)
		{
			DragEventTrigger.DragEvent.Direction direction = DragEventTrigger.DragEvent.Direction.Down;
			// Equal axes, including a zero delta, fall to the horizontal branch.
			if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
			{
				// Positive delta.y is reported as Up; with last minus current, that is a frame
				// where the pointer moved down, the opposite of EndDrag's mapping.
				direction = ((delta.y <= 0f) ? DragEventTrigger.DragEvent.Direction.Down : DragEventTrigger.DragEvent.Direction.Up);
			}
			else
			{
				direction = ((delta.x <= 0f) ? DragEventTrigger.DragEvent.Direction.Left : DragEventTrigger.DragEvent.Direction.Right);
			}
			if (this.OnDragDelegate != null)
			{
				this.OnDragDelegate(new DragEventTrigger.DragEvent(direction, delta.sqrMagnitude));
			}
		}

		protected void BeginDrag(Vector3 position)
		{
			if (this.OnBeginDragDelegate != null)
			{
				this.OnBeginDragDelegate(new DragEventTrigger.DragEvent(DragEventTrigger.DragEvent.Direction.None, 0));
			}
		}

		protected void EndDrag(Vector3 delta)
		{
			DragEventTrigger.DragEvent.Direction direction = DragEventTrigger.DragEvent.Direction.Down;
			if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
			{
				// A negative delta means the pointer moved up or right, since the delta is start
				// minus current.
				direction = ((delta.y < 0f) ? DragEventTrigger.DragEvent.Direction.Up : DragEventTrigger.DragEvent.Direction.Down);
			}
			else
			{
				direction = ((delta.x < 0f) ? DragEventTrigger.DragEvent.Direction.Right : DragEventTrigger.DragEvent.Direction.Left);
			}
			// E.g. a press at (100,100) and release at (100,160) give delta (0,-60), direction Up
			// and distance 3600, above 10, so OnSwipe fires before OnEndDrag.
			if (delta.sqrMagnitude > this.threshold && this.OnSwipeDelegate != null)
			{
				this.OnSwipeDelegate(new DragEventTrigger.DragEvent(direction, delta.sqrMagnitude));
			}
			// This fires on every release, swipe or not.
			if (OnEndDragDelegate != null)
			{
				OnEndDragDelegate(new DragEventTrigger.DragEvent(direction, delta.sqrMagnitude));
			}
		}
	}
}

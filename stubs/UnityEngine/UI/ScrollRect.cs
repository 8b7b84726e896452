// Stand-in for Unity's UnityEngine.UI.ScrollRect: moves its content within the viewport by normalized position or by a pointer drag, kept inside the viewport's edges.
using UnityEngine.EventSystems;
using static UnityEngine.UI.LayoutRebuilder;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;

        private Vector2 dragStart;
        private Vector3 contentStart;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        private RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        /// <summary>The view's and the content's min and size along axis, in the view's space; content smaller than the view counts as view-sized around its pivot.</summary>
        private void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var view = ViewRect;
            viewMin = Axis(view.rect.min, axis);
            viewSize = Axis(view.rect.size, axis);
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float min = float.MaxValue, max = float.MinValue;
            foreach (var c in corners)
            {
                float p = view.InverseTransformPoint(c)[axis];
                min = Mathf.Min(min, p);
                max = Mathf.Max(max, p);
            }
            contentMin = min;
            contentSize = max - min;
            if (contentSize < viewSize)
            {
                contentMin -= (viewSize - contentSize) * Axis(m_Content.pivot, axis);
                contentSize = viewSize;
            }
        }

        private float GetNormalized(int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalized(float value, int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            var local = m_Content.localPosition;
            local[axis] += viewMin - value * (contentSize - viewSize) - contentMin;
            m_Content.localPosition = local;
        }

        private Vector2 ViewPoint(Vector2 screen)
        {
            var canvas = GetComponentInParent<Canvas>();
            return ViewRect.InverseTransformPoint(canvas != null ? canvas.ToWorld(screen) : (Vector3)screen);
        }

        /// <summary>
        /// Unity starts a drag only for the left button; this stub starts one for any pointer.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            dragStart = ViewPoint(eventData.position);
            contentStart = m_Content.localPosition;
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null) return;
            var delta = ViewPoint(eventData.position) - dragStart;
            var pos = contentStart;
            if (m_Horizontal) pos.x += delta.x;
            if (m_Vertical) pos.y += delta.y;
            m_Content.localPosition = pos;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                float viewMin, viewSize, contentMin, contentSize;
                Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
                // Content is held hard inside the view's edges, like Unity's Clamped movement;
                // Unity's default Elastic lets it overshoot while dragged and springs it back, and
                // with inertia keeps it gliding after release, none of which happens here, where
                // velocity is only reset.
                if (contentMin > viewMin) pos[axis] += viewMin - contentMin;
                else if (contentMin + contentSize < viewMin + viewSize) pos[axis] += viewMin + viewSize - contentMin - contentSize;
            }
            m_Content.localPosition = pos;
        }
    }
}

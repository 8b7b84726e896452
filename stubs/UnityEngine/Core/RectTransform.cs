// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot and size placing a rect within the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        private float z;

        private Rect ParentRect { get { var p = parent as RectTransform; return p == null ? default(Rect) : p.rect; } }

        public Rect rect
        {
            get
            {
                var s = Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }

        /// <summary>Where anchoredPosition is measured from: the anchors' span within the parent rect, at the pivot.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                var p = ParentRect;
                var min = p.min + Vector2.Scale(p.size, anchorMin);
                var max = p.min + Vector2.Scale(p.size, anchorMax);
                return min + Vector2.Scale(max - min, pivot);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            var a = AnchorReference + anchoredPosition;
            return new Vector3(a.x, a.y, z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            anchoredPosition = (Vector2)v - AnchorReference;
            z = v.z;
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentRect.size;
            var s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = size - p.x * (anchorMax.x - anchorMin.x);
            else s.y = size - p.y * (anchorMax.y - anchorMin.y);
            sizeDelta = s;
        }

        /// <summary>Fills corners with bottom-left, top-left, top-right, bottom-right in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // A null or short array throws here; Unity instead logs an error and leaves the array
            // as it is.
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}

// Stand-in for Unity's UnityEngine.UI.LayoutGroup, HorizontalLayoutGroup, GridLayoutGroup and UnityEngine.RectOffset: place and size the active child rects in a row or a grid.
using System;
using System.Collections.Generic;
using System.Linq;
using static UnityEngine.UI.LayoutRebuilder;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        internal static readonly List<LayoutGroup> enabledGroups = new List<LayoutGroup>();

        static LayoutGroup() { EngineLoop.OnReset += enabledGroups.Clear; }

        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        /// <summary>What the last layout was made from (own size, children and their sizes).</summary>
        internal int laidOut;

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledGroups.Add(this);
            laidOut = 0;
            Internal.FrameHook.Ensure();
        }

        protected override void OnDisable()
        {
            enabledGroups.Remove(this);
            base.OnDisable();
        }

        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        internal List<RectTransform> Children
        {
            // Unity also leaves out children whose layout element sets ignoreLayout; this stub
            // keeps every active RectTransform child.
            get { return Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i) as RectTransform).Where(c => c != null && c.gameObject.activeInHierarchy).ToList(); }
        }

        /// <summary>Min (kind 0), preferred (1) or flexible (2) size of the group along axis.</summary>
        internal abstract float Total(int axis, int kind);

        internal abstract void SetLayout(int axis);

        /// <summary>
        /// Unity marks a group dirty when its properties, rect or children change and rebuilds it
        /// before the canvas renders; this stub instead lays out again only when this hash of its
        /// own size, its children and their asked sizes differs from laidOut, so changing padding,
        /// spacing or alignment alone starts no rebuild.
        /// </summary>
        internal int Signature()
        {
            var size = rectTransform.rect.size;
            int h = size.x.GetHashCode() * 31 + size.y.GetHashCode();
            foreach (var c in Children)
            {
                h = h * 31 + c.GetHashCode();
                for (int k = 0; k < 4; k++) h = h * 31 + Size(c, k & 1, k >> 1).GetHashCode();
            }
            return h;
        }

        protected float Padding(int axis) { return axis == 0 ? m_Padding.horizontal : m_Padding.vertical; }

        protected float Alignment(int axis) { return axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f; }

        /// <summary>Where content of the given size starts, aligned within the padded rect.</summary>
        protected float StartOffset(int axis, float required)
        {
            float surplus = Axis(rectTransform.rect.size, axis) - required - Padding(axis);
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * Alignment(axis);
        }

        /// <summary>Puts a child at pos from the top left along axis, with the given size.</summary>
        protected static void Place(RectTransform child, int axis, float pos, float size)
        {
            child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = WithAxis(child.sizeDelta, axis, size);
            float pivot = Axis(child.pivot, axis);
            child.anchoredPosition = WithAxis(child.anchoredPosition, axis, axis == 0 ? pos + size * pivot : -pos - size * (1f - pivot));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        internal abstract int MainAxis { get; }

        private bool Controls(int axis) { return axis == 0 ? m_ChildControlWidth : m_ChildControlHeight; }

        private float[] ChildSizes(RectTransform c, int axis)
        {
            float min, pref, flex = 0;
            if (Controls(axis))
            {
                min = Size(c, axis, 0);
                pref = Mathf.Max(min, Size(c, axis, 1));
                flex = Size(c, axis, 2);
            }
            else min = pref = Axis(c.sizeDelta, axis);
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) flex = Mathf.Max(flex, 1f);
            return new[] { min, pref, flex };
        }

        internal override float Total(int axis, int kind)
        {
            var children = Children;
            bool along = axis == MainAxis;
            var sizes = children.Select(c => ChildSizes(c, axis)[kind]).ToList();
            float total = along ? sizes.Sum() : sizes.DefaultIfEmpty(0f).Max();
            if (kind == 2) return total;
            if (along) total += m_Spacing * Mathf.Max(0, children.Count - 1);
            return total + Padding(axis);
        }

        internal override void SetLayout(int axis)
        {
            float size = Axis(rectTransform.rect.size, axis);
            bool control = Controls(axis);
            if (axis != MainAxis)
            {
                foreach (var c in Children)
                {
                    var s = ChildSizes(c, axis);
                    float required = Mathf.Clamp(size - Padding(axis), s[0], s[2] > 0 ? size : s[1]);
                    Put(c, axis, StartOffset(axis, required), required, control);
                }
                return;
            }
            float totalMin = Total(axis, 0), totalPref = Total(axis, 1), totalFlex = Total(axis, 2);
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            if (totalFlex == 0 && totalPref < size) pos = StartOffset(axis, totalPref - Padding(axis));
            float lerp = totalMin != totalPref ? Mathf.Clamp01((size - totalMin) / (totalPref - totalMin)) : 0f;
            float perFlex = size > totalPref && totalFlex > 0 ? (size - totalPref) / totalFlex : 0f;
            foreach (var c in Children)
            {
                var s = ChildSizes(c, axis);
                float childSize = Mathf.Lerp(s[0], s[1], lerp) + s[2] * perFlex;
                Put(c, axis, pos, childSize, control);
                pos += childSize + m_Spacing;
            }
        }

        /// <summary>A child whose size the group does not control keeps it, aligned within its cell.</summary>
        private void Put(RectTransform c, int axis, float pos, float cell, bool control)
        {
            float own = Axis(c.sizeDelta, axis);
            if (control) Place(c, axis, pos, cell);
            else Place(c, axis, pos + (cell - own) * Alignment(axis), own);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override int MainAxis { get { return 0; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        /// <summary>Cells per row, filled left to right, top to bottom.</summary>
        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, Mathf.CeilToInt(count / (float)m_ConstraintCount));
            return Math.Max(1, Mathf.FloorToInt((rectTransform.rect.width - m_Padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        internal override float Total(int axis, int kind)
        {
            if (kind == 2) return 0f;
            int n = Children.Count, cells;
            if (axis == 1) cells = m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount : Mathf.CeilToInt(n / (float)Columns(n));
            else if (m_Constraint == Constraint.Flexible) cells = kind == 0 ? 1 : (int)Math.Ceiling(Math.Sqrt(n));
            else cells = Columns(n);
            return Padding(axis) + Axis(m_CellSize, axis) * cells + Axis(m_Spacing, axis) * Mathf.Max(0, cells - 1);
        }

        internal override void SetLayout(int axis)
        {
            // Cells are placed once the widths are known, in the vertical pass.
            if (axis == 0) return;
            // Cells always fill rows from the upper-left corner, which is Unity's default start
            // corner and start axis; Unity's grid can also start from another corner or fill by
            // columns.
            var children = Children;
            int cols = Mathf.Clamp(Columns(children.Count), 1, Math.Max(1, children.Count));
            int rows = Math.Max(1, Mathf.CeilToInt(children.Count / (float)cols));
            float x = StartOffset(0, cols * m_CellSize.x + (cols - 1) * m_Spacing.x);
            float y = StartOffset(1, rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            for (int i = 0; i < children.Count; i++)
            {
                Place(children[i], 0, x + (m_CellSize.x + m_Spacing.x) * (i % cols), m_CellSize.x);
                Place(children[i], 1, y + (m_CellSize.y + m_Spacing.y) * (i / cols), m_CellSize.y);
            }
        }
    }
}

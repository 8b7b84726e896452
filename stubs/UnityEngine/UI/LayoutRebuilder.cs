// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: lays out the layout groups under a rect, widths first, then heights; at the end of each frame, those whose inputs changed.
using System.Linq;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        internal static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        internal static Vector2 WithAxis(Vector2 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else v.y = value;
            return v;
        }

        /// <summary>Min (kind 0), preferred (1) or flexible (2) size a rect asks of its layout along axis.</summary>
        internal static float Size(RectTransform rt, int axis, int kind)
        {
            var le = rt.GetComponent<LayoutElement>();
            if (le != null && le.enabled && kind < 2 && le.Get(axis, kind) >= 0) return le.Get(axis, kind);
            var group = rt.GetComponent<LayoutGroup>();
            if (group != null && group.enabled) return group.Total(axis, kind);
            var text = rt.GetComponent<Text>();
            if (text != null && text.enabled && kind == 1) return axis == 0 ? text.preferredWidth : text.preferredHeight;
            return 0f;
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            for (int axis = 0; axis < 2; axis++)
            {
                foreach (var g in layoutRoot.GetComponentsInChildren<LayoutGroup>())
                {
                    if (g.enabled) g.SetLayout(axis);
                }
            }
        }

        /// <summary>Lays out again, from the outermost enclosing layout group, every group whose size, children or their sizes changed.</summary>
        internal static void RebuildChanged()
        {
            LayoutGroup.enabledGroups.RemoveAll(g => g == null);
            foreach (var g in LayoutGroup.enabledGroups.ToArray())
            {
                if (!g.isActiveAndEnabled || g.laidOut == g.Signature()) continue;
                var root = g.transform;
                while (root.parent != null && root.parent.gameObject.components.OfType<LayoutGroup>().Any(p => p.enabled)) root = root.parent;
                ForceRebuildLayoutImmediate((RectTransform)root);
            }
            foreach (var g in LayoutGroup.enabledGroups) g.laidOut = g.Signature();
        }
    }
}

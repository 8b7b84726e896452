// Stand-in for Unity's UnityEngine.CanvasGroup and CanvasRenderer: a group's alpha, interactable and blocksRaycasts apply to everything under it.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        /// <summary>Whether every enabled group from t up (to one that ignores its parents) allows the flag.</summary>
        internal static bool Allow(Transform t, Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.components.OfType<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!flag(g)) return false;
                    if (g.m_IgnoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    public sealed class CanvasRenderer : Component { }
}

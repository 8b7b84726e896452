// Stand-in for Unity's UnityEngine.UI.LayoutElement: min and preferred sizes that override what the layout would take for this rect (-1: not set).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : EventSystems.UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1;
        [SerializeField] private float m_MinHeight = -1;
        [SerializeField] private float m_PreferredWidth = -1;
        [SerializeField] private float m_PreferredHeight = -1;

        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }

        /// <summary>
        /// Only min and preferred sizes are held; Unity's LayoutElement also gives flexible sizes
        /// and an ignoreLayout flag, which this stub lacks.
        /// </summary>
        internal float Get(int axis, int kind)
        {
            if (kind == 0) return axis == 0 ? m_MinWidth : m_MinHeight;
            return axis == 0 ? m_PreferredWidth : m_PreferredHeight;
        }
    }
}

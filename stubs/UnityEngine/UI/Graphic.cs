// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: a coloured rect on a canvas that raycasts hit, with its own material or the shared default UI material; nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_Material = value; }
        }

        public virtual Material materialForRendering { get { return material; } }

        /// <summary>The nearest enabled canvas up the hierarchy, which draws (and raycasts) this graphic.</summary>
        internal Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}

// Stand-in for Unity's UnityEngine.UI.Graphic material members: the graphic's own material, else the shared default UI material.
namespace UnityEngine.UI
{
    public abstract partial class Graphic
    {
        private static Material defaultMaterial;

        [SerializeField] protected Material m_Material;

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_Material = value; }
        }

        public virtual Material materialForRendering { get { return material; } }
    }
}

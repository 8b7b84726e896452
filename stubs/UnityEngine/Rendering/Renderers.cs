// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer, LineRenderer, MeshFilter and Mesh: what they would draw (materials, sorting, sprite, line points, mesh bounds) held as state; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        private bool instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        /// <summary>The first material, copied for this renderer on first use (a new one without a shader when it has none).</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    if (m_Materials.Length == 0) m_Materials = new Material[1];
                    m_Materials[0] = m_Materials[0] == null ? new Material((Shader)null) : Instantiate(m_Materials[0]);
                }
                return m_Materials[0];
            }
        }

        /// <summary>What it draws in its object's space; null when nothing has a size.</summary>
        internal virtual Bounds? LocalBounds { get { return null; } }

        /// <summary>The world-space box around what it draws (a point at its object when nothing has a size).</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                if (local == null) return new Bounds(transform.position, Vector3.zero);
                var m = transform.localToWorldMatrix;
                Vector3 c = local.Value.center, e = local.Value.extents;
                var b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.mesh != null ? filter.mesh.bounds : (Bounds?)null;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        internal override Bounds? LocalBounds { get { return m_Sprite != null ? m_Sprite.bounds : (Bounds?)null; } }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] private Bounds m_LocalAABB;

        public Bounds bounds { get { return m_LocalAABB; } set { m_LocalAABB = value; } }
    }
}

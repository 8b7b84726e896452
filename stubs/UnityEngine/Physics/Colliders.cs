// Stand-in for Unity's Collider, BoxCollider and MeshCollider: shapes in their object's space that Physics casts against (a mesh collider by its object's mesh bounds, as a box).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The box in the object's space that a cast meets.</summary>
        internal virtual Bounds LocalBox { get { return new Bounds(); } }

        /// <summary>Sweeps a sphere (radius 0: a ray) against the oriented box grown by the radius; false when the ray starts inside.</summary>
        internal bool Cast(Ray ray, float radius, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var m = transform.localToWorldMatrix;
            var toLocal = m.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            var box = LocalBox;
            box.extents += new Vector3(radius / m.MultiplyVector(Vector3.right).magnitude, radius / m.MultiplyVector(Vector3.up).magnitude, radius / m.MultiplyVector(Vector3.forward).magnitude);
            float t;
            if (box.Contains(o) || !box.IntersectRay(new Ray { origin = o, direction = d }, out t)) return false;
            hit = new RaycastHit { distance = t, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds LocalBox { get { return new Bounds(m_Center, m_Size); } }
    }

    public class MeshCollider : Collider
    {
        internal override Bounds LocalBox
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                return filter != null && filter.mesh != null ? filter.mesh.bounds : new Bounds();
            }
        }
    }
}

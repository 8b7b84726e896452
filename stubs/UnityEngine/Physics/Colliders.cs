// Stand-in for Unity's Collider, BoxCollider, SphereCollider and MeshCollider: shapes in their object's space that Physics casts against (a mesh collider by its object's mesh bounds, as a box).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The box in the object's space that a cast meets.</summary>
        internal virtual Bounds LocalBox { get { return new Bounds(); } }

        /// <summary>Sweeps a sphere (radius 0: a ray) against the oriented box grown by the radius; false when the ray starts inside.</summary>
        internal virtual bool Cast(Ray ray, float radius, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var m = transform.localToWorldMatrix;
            var toLocal = m.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
            var box = LocalBox;
            box.extents += new Vector3(radius / m.MultiplyVector(Vector3.right).magnitude, radius / m.MultiplyVector(Vector3.up).magnitude, radius / m.MultiplyVector(Vector3.forward).magnitude);
            float t;
            if (box.Contains(o) || !box.IntersectRay(new Ray { origin = o, direction = d }, out t)) return false;
            var q = o + d * t - box.center;
            int axis = 0;
            for (int i = 1; i < 3; i++) if (Math.Abs(q[i] / box.extents[i]) > Math.Abs(q[axis] / box.extents[axis])) axis = i;
            var n = Vector3.zero;
            n[axis] = Mathf.Sign(q[axis]);
            n = transform.rotation * n;
            hit = new RaycastHit { point = ray.origin + ray.direction * t - n * radius, normal = n, distance = t, collider = this };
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

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        /// <summary>The sphere scaled by the object's largest scale, grown by the cast's radius.</summary>
        internal override bool Cast(Ray ray, float radius, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var m = transform.localToWorldMatrix;
            var c = m.MultiplyPoint3x4(m_Center);
            float r = m_Radius * Math.Max(m.MultiplyVector(Vector3.right).magnitude, Math.Max(m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude)) + radius;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), disc = b * b - oc.sqrMagnitude + r * r;
            if (oc.sqrMagnitude <= r * r || b > 0f || disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            var n = (ray.origin + ray.direction * t - c).normalized;
            hit = new RaycastHit { point = ray.origin + ray.direction * t - n * radius, normal = n, distance = t, collider = this };
            return true;
        }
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

// Stand-in for Unity's UnityEngine.Physics, RaycastHit and LayerMask: rays and sphere sweeps against the enabled colliders of active objects, on the layers asked for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        /// <summary>Unity's built-in layers; the project's own layers are not known.</summary>
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        [SerializeField] private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        /// <summary>The layer's index, -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        /// <summary>Every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit along the ray within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = SphereCastAll(ray, 0f, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(ray, 0f, maxDistance, layerMask);
        }

        /// <summary>Every collider a sphere of that radius meets moving along the ray, nearest first; one it starts inside is not hit.</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(ray, radius, out hit) && hit.distance <= maxDistance) hits.Add(hit);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}

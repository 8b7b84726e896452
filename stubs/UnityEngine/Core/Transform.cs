// Stand-in for Unity's UnityEngine.Transform: a hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        private Transform parentField;
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 scale = Vector3.one;

        internal virtual Vector3 GetLocalPosition() { return localPos; }
        internal virtual void SetLocalPosition(Vector3 v) { localPos = v; }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRot : parentField.rotation * localRot; }
            set { localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Private here, while Unity exposes lossyScale publicly.
        /// </summary>
        private Vector3 lossyScale { get { return parentField == null ? scale : Vector3.Scale(parentField.lossyScale, scale); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, localRot, scale);
                return parentField == null ? m : parentField.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRot * Vector3.Scale(scale, p);
            return parentField == null ? q : parentField.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            var q = Quaternion.Inverse(localRot) * (p - localPosition);
            return new Vector3(q.x / scale.x, q.y / scale.y, q.z / scale.z);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            rotation = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? rotation * axis : axis) * rotation;
        }

        public Transform parent { get { return parentField; } set { SetParent(value); } }

        public Transform root { get { return parentField == null ? this : parentField.root; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Unity refuses, with an error, to make a transform a child of itself or of its own
            // descendant; this stub has no such check.
            if (p == parentField) return;
            bool was = gameObject.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var lossy = lossyScale;
            if (parentField != null)
            {
                gameObject.sceneData = root.gameObject.sceneData;
                parentField.children.Remove(this);
            }
            parentField = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                var ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(lossy.x / ps.x, lossy.y / ps.y, lossy.z / ps.z);
            }
            if (!was && gameObject.activeInHierarchy) EngineLoop.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy) EngineLoop.Deactivate(gameObject);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// A root gives 0 here, and MoveSibling leaves it where it is, unlike Unity, where roots
        /// keep an order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

        public void SetAsFirstSibling() { MoveSibling(0); }

        public void SetAsLastSibling() { MoveSibling(int.MaxValue); }

        private void MoveSibling(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(System.Math.Min(index, list.Count), this);
        }

        /// <summary>Finds a descendant by a path of child names ("a/b").</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Enumerates a copy taken at the start, unlike Unity, whose enumerator reads the live
        /// children by index, so changes made during the loop show there.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>A copy of the local state, detached, for a cloned object.</summary>
        internal Transform CloneLocal()
        {
            var t = (Transform)Clone();
            t.parentField = null;
            t.children = new List<Transform>();
            return t;
        }

        /// <summary>Hands this transform's place in the hierarchy to t (AddComponent&lt;RectTransform&gt;).</summary>
        internal Transform ConvertTo(Transform t)
        {
            t.gameObject = gameObject;
            t.localRot = localRot;
            t.scale = scale;
            t.parentField = parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = t;
            t.children = children;
            foreach (var c in children) c.parentField = t;
            t.localPosition = localPosition;
            destroyed = true;
            return t;
        }
    }
}

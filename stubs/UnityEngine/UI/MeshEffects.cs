// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect, Shadow, Outline, VertexHelper and UnityEngine.UIVertex: the hooks that edit a graphic's vertices; no mesh is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv1;
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount { get { return vertices.Count; } }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }

        public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }
    }

    public abstract class BaseMeshEffect : EventSystems.UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        /// <summary>Nothing is drawn, so no shadow vertices are added.</summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }
}

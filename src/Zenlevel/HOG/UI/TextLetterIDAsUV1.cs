/*
 * A mesh effect that writes a running letter index into uv1.x of every visible four-vertex quad,
 * so a shader can treat each letter separately. Quads whose four corners all sit at one point are
 * skipped and do not use up an index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI {
    /// <summary>
	/// Text letter ID as U V 1.
	/// 
	/// This component puts the letter index to VertexHelper atrribute UV1 per letter
	/// This allows i.e. badging effects on a per-letter basis
	/// </summary>
    public class TextLetterIDAsUV1 : BaseMeshEffect
    {
        protected TextLetterIDAsUV1()
        {}

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            // These are reused across iterations, and PopulateUIVertex overwrites them for each
            // quad.
            UIVertex vertex1 = new UIVertex();
            UIVertex vertex2 = new UIVertex();
            UIVertex vertex3 = new UIVertex();
            UIVertex vertex4 = new UIVertex();

            // Only x counts up, and y stays 0 for every letter.
            Vector2 idx = Vector2.zero;

            // The loop treats the vertices as consecutive groups of four, one quad per glyph.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                vh.PopulateUIVertex(ref vertex1, i + 0);
                vh.PopulateUIVertex(ref vertex2, i + 1);
                vh.PopulateUIVertex(ref vertex3, i + 2);
                vh.PopulateUIVertex(ref vertex4, i + 3);

                if (!this.IsQuadVisible(vertex1.position, vertex2.position, vertex3.position, vertex4.position))
                    continue;

                vertex1.uv1 = idx;
                vh.SetUIVertex(vertex1, i);
                vertex2.uv1 = idx;
                vh.SetUIVertex(vertex2, i + 1);
                vertex3.uv1 = idx;
                vh.SetUIVertex(vertex3, i + 2);
                vertex4.uv1 = idx;
                vh.SetUIVertex(vertex4, i + 3);

                // The index advances only for visible quads. If the second of three quads is
                // collapsed, the first and third get 0 and 1.
                idx.x += 1;
            }
        }

        private bool IsQuadVisible(Vector3 pos1, Vector3 pos2, Vector3 pos3, Vector3 pos4)
        {
            // A quad counts as hidden only when all four corners are equal.
            return !((((pos1 == pos2) && (pos1 == pos3)) && (pos1 == pos4)) && (pos1 == pos4));
        }
	}
}

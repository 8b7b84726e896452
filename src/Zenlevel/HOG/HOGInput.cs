using UnityEngine;

namespace Zenlevel.HOG
{
    /// <summary>
    /// Only the gizmo debug draw and a hit-distance comparer are present here.
    /// </summary>
    public class HOGInput // This is here to quickly add new input methods (like mobile etc).
    {
        static private Vector3 mouseDownLastPos = Vector3.zero;
        static private float mouseDragDelta = 0.0f; //distance when the mouse stops being held to reset drags
        static Material clickMaterial;
        static Texture2D clickTexture;
        static private Ray clickRay; // used for gizmos
        static float thumbSize = 0.15f;

        #region DEBUG
        static public void DrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawRay(clickRay.origin, clickRay.direction * 10);
            for (int i = 0; i < 10; i++)
            {
                Gizmos.DrawWireSphere(clickRay.origin + clickRay.direction * i, thumbSize);
            }
        }
        #endregion

        /// <summary>
        /// Sorts raycast hits nearest first; it never returns 0, so equal distances count as
        /// greater.
        /// </summary>
        static int CompareByDistance<Type>(RaycastHit a, RaycastHit b)
        {
            if (a.distance < b.distance)
                return -1;
            else
                return 1;
        }
    }
}

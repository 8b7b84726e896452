using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlevel.HOG
{
    public class HOGInput // This is here to quickly add new input methods (like mobile etc).
    {
        static private Vector3 mouseDownLastPos = Vector3.zero;
        static private float mouseDragDelta = 0.0f; //distance when the mouse stops being held to reset drags
        static Material clickMaterial;
        static Texture2D clickTexture;
        static private Ray clickRay; // used for gizmos
        static float thumbSize = 0.15f;

        /// <summary>
        /// Casts a ray of thumbSize thickness from the main camera through the screen position and
        /// returns the nearest hit among the given objects that passes the predicate, or null.
        /// </summary>
        static public T Cast<T>(Vector3 screenPos, float thumbSize, ICollection<T> objects, Func<T, bool> predicate = null) where T : Component
        {
            HOGInput.thumbSize = thumbSize;
            clickRay = Camera.main.ScreenPointToRay(screenPos);

            RaycastHit[] hits = Physics.SphereCastAll(clickRay, thumbSize);
            Array.Sort(hits, CompareByDistance<T>);

            for (int i = 0; i < hits.Length; i++)
            {
                T hitObject = hits[i].collider.GetComponent<T>();
                if (hitObject != null && objects.Contains(hitObject) && (predicate == null || predicate(hitObject)))
                {
                    return hitObject;
                }
            }

            return null;
        }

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

/*
 * On Awake, moves this object to the scene root and keeps it across scene loads.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public class DontDestroyOnLoadComponent : MonoBehaviour
    {
        private void Awake()
        {
            this.transform.SetParent(null);
            DontDestroyOnLoad(this.gameObject);
        }
    }
}

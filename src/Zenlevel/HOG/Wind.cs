/*
 * Turns on the wind shader variant for this object's material by swapping keywords, and sets the
 * sway amplitude once in Awake. Later changes to amplitude are not sent again.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    /// <summary> Shader animation that sways the object. </summary>
    public class Wind : MonoBehaviour
    {
        [SerializeField] private float amplitude = 0.2f;
        [SerializeField] private Transform swingDirection;

        private Material mat;

        private void Awake()
        {
            mat = GetComponent<Renderer>().material;
            mat.DisableKeyword("_WIND_OFF");
            mat.EnableKeyword("_WIND_ON");
            mat.SetFloat("_Amplitude", amplitude);
        }
    }
}

/*
 * Turns on a pulsing effect for this object's material by switching its pulse keyword and copying
 * the serialized phase, frequency and intensity into it once, in Awake, so later inspector edits
 * have no effect.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public class Glow : MonoBehaviour
    {
        [SerializeField]
        private float phase = 0f;

        [SerializeField]
        private float frequency = 1f;

        [SerializeField]
        private float intensity = 1f;

        private void Awake()
        {
            // Reading Renderer.material gives this renderer its own material instance, so the
            // pulse settings do not spread to other objects sharing the asset.
            var material = GetComponent<Renderer>().material;
            material.DisableKeyword("_PULSE_OFF");
            material.EnableKeyword("_PULSE_ON");
            material.SetFloat("_Frequency", frequency);
            material.SetFloat("_Intensity", intensity);
            material.SetFloat("_Phase", phase);
        }
    }
}

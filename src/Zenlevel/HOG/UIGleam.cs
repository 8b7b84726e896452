/*
 * Gives each UI Image its own copy of its material and feeds the serialized gleam settings into
 * that copy's shader parameters, once in Awake and again whenever the values are edited in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG
{
    /// <summary> Shader animation to apply highlights on an UI Image. </summary>
    public class UIGleam : MonoBehaviour
    {
        [SerializeField] private float thinness = 6.0f;
        [SerializeField] private float speed = 1.0f;
        [SerializeField] private Color tint = Color.white;
        [SerializeField] private int frequencyDampingFactor = 1;

        private Material materialInstance;
        private Image image;

        private void Awake()
        {
            image = GetComponent<Image>();
            // Copying first keeps parameter changes off the material shared by other images.
            // OnDestroy frees this copy.
            materialInstance = image.material = Instantiate(image.material);
            OnValidate();
        }

        private void OnValidate()
        {
            // OnValidate can run in the editor before Awake has made the copy, so it does nothing
            // until then.
            if (materialInstance == null)
            {
                return;
            }

            materialInstance.SetFloat("_Scaling", thinness);
            materialInstance.SetFloat("_Speed", speed);
            materialInstance.SetInt("_FrequencyDampingFactor", frequencyDampingFactor);
            image.color = tint;
        }

        private void OnDestroy()
        {
            Destroy(materialInstance);
        }
    }
}

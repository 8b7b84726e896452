/*
 * Pushes rendering switches and tuning values into global shader state. OnValidate is the single
 * place that writes everything: Unity calls it when inspector values change, Start calls it once,
 * and each public property setter calls it after storing its field. Most switches become ON/OFF
 * keyword pairs through GraphicsUtil or 0/1 global ints. UV light alone is applied only when it
 * differs from the current global keyword, and through a coroutine on the main camera's
 * PostProcessor so the change can be animated.
 */
using System.Collections;

using UnityEngine;

namespace Zenlevel.HOG
{
    /// <summary>
    /// Runs in edit mode too, so editing the inspector updates shader globals without entering play
    /// mode.
    /// </summary>
    [ExecuteInEditMode]
    public class GraphicsConfig : MonoBehaviour
    {
        [SerializeField]
        private bool colorCorrection = false;

        [SerializeField]
        private bool cookie = false;

        [SerializeField]
        private float reflectionStrength = 0f;

        [SerializeField]
        private bool diffuse = false;

        [SerializeField]
        private bool specular = false;

        [SerializeField]
        private bool reflections = false;

        [SerializeField]
        private bool ao = false;

        [SerializeField]
        private bool normalMapping = false;

        [SerializeField]
        private bool gammaCorrectRendering = false;

        [SerializeField]
        private bool blur = false;

        [SerializeField]
        private bool desaturate = false;

        [SerializeField]
        private bool normals = false;

        [SerializeField]
        private bool metalness = false;

        [SerializeField]
        private bool gloss = false;

        [SerializeField]
        private bool roughness = false;

        [SerializeField]
        private bool ndotl = false;

        [SerializeField]
        private bool uvLight = false;

        [SerializeField]
        private bool lens = false;

        [SerializeField]
        private bool worldDarkening = false;

        /// <summary>
        /// Curves handed to the main camera's PostProcessor while UV light is on.
        /// </summary>
        [SerializeField]
        private ColorCorrectionCurvesRGB uvLightCC;

        [SerializeField]
        private bool margins = false;

        [SerializeField]
        private float backlightStrength = 1f;

        [SerializeField]
        private float maxSpecPower = 8.0f;

        [SerializeField]
        private float wrapAround = 0.5f;

        public bool Cookie
        {
            get { return this.cookie; }
            set { this.cookie = value; OnValidate(); }
        }

        public bool Blur
        {
            get { return this.blur; }
            set { this.blur = value; OnValidate(); }
        }

        public bool Desaturate
        {
            get { return this.desaturate; }
            set { this.desaturate = value; OnValidate(); }
        }

        public bool UVLight
        {
            get { return this.uvLight; }
            set { this.uvLight = value; OnValidate(); }
        }

        public bool Lens
        {
            get { return this.lens; }
            set { this.lens = value; OnValidate(); }
        }

        public bool WorldDarkening
        {
            get { return this.worldDarkening; }
            set { this.worldDarkening = value; OnValidate(); }
        }

        private void Start()
        {
            OnValidate();
        }

        private void OnValidate()
        {
            // DEBUG and MARGINS are always forced to their OFF keyword here, whatever the fields
            // hold.
            GraphicsUtil.SetGlobalShaderKeywordState(false, "DEBUG");
            Shader.SetGlobalFloat("_ReflectionStrength", this.reflectionStrength);
            Shader.SetGlobalFloat("_BacklightStrength", this.backlightStrength);
            Shader.SetGlobalFloat("_MaxSpecPower", this.maxSpecPower);
            Shader.SetGlobalFloat("_WrapAround", this.wrapAround);

            // These visualization switches go out as 0/1 global ints rather than keywords.
            Shader.SetGlobalInt("_VisualizeDiffuse", this.diffuse ? 1 : 0);
            Shader.SetGlobalInt("_VisualizeSpecular", this.specular ? 1 : 0);
            GraphicsUtil.SetGlobalShaderKeywordState(this.reflections, "VISUALIZE_REFLECTIONS");
            Shader.SetGlobalInt("_VisualizeAO", this.ao ? 1 : 0);
            GraphicsUtil.SetGlobalShaderKeywordState(this.normalMapping, "NORMAL_MAPPING");
            GraphicsUtil.SetGlobalShaderKeywordState(this.gammaCorrectRendering, "GAMMA_CORRECT");
            GraphicsUtil.SetGlobalShaderKeywordState(this.blur, "BLUR");
            GraphicsUtil.SetGlobalShaderKeywordState(this.desaturate, "DESATURATE");
            Shader.SetGlobalInt("_VisualizeNormals", this.normals ? 1 : 0);
            Shader.SetGlobalInt("_VisualizeMetalness", this.metalness ? 1 : 0);
            Shader.SetGlobalInt("_VisualizeGloss", this.gloss ? 1 : 0);
            Shader.SetGlobalInt("_VisualizeRoughness", this.roughness ? 1 : 0);
            Shader.SetGlobalInt("_VisualizeNDotL", this.ndotl ? 1 : 0);

            GraphicsUtil.SetGlobalShaderKeywordState(this.colorCorrection, "COLOR_CORRECTION");
            GraphicsUtil.SetGlobalShaderKeywordState(this.cookie, "COOKIE");
            GraphicsUtil.SetGlobalShaderKeywordState(this.lens, "LENS");
            GraphicsUtil.SetGlobalShaderKeywordState(this.worldDarkening, "WORLD_DARKEN");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "MARGINS");

            // The keyword check makes this a no-op when UV_LIGHT already matches the field, so
            // repeated OnValidate calls start no extra coroutines. Coroutines can only run on an
            // active object, so an inactive one sets the keyword directly with no animation.
            if (this != null && gameObject != null && this.uvLight != GraphicsUtil.GetGlobalShaderKeywordState("UV_LIGHT"))
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(OnToggleUVLightCo(this.uvLight));
                }
                else
                {
                    GraphicsUtil.SetGlobalShaderKeywordState(this.uvLight, "UV_LIGHT");
                }
            }
        }

        /// <summary>
        /// Turns every keyword in this list to OFF, UV_LIGHT included, without touching the
        /// instance fields, so a later OnValidate reapplies the stored settings.
        /// </summary>
        public static void ClearGlobalShaderKeywords()
        {
            GraphicsUtil.SetGlobalShaderKeywordState(false, "VISUALIZE_REFLECTIONS");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "NORMAL_MAPPING");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "GAMMA_CORRECT");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "BLUR");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "DESATURATE");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "COLOR_CORRECTION");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "COOKIE");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "LENS");
            GraphicsUtil.SetGlobalShaderKeywordState(false, "WORLD_DARKEN");

            GraphicsUtil.SetGlobalShaderKeywordState(false, "UV_LIGHT");
        }

        /// <summary>
        /// If there is no main camera the coroutine leaves UV_LIGHT unchanged, so the field and
        /// keyword still differ and the next OnValidate tries again.
        /// </summary>
        private IEnumerator OnToggleUVLightCo(bool newState)
        {
            if (Camera.main == null)
            {
                yield break;
            }

            if (newState)
            {
                // Only warns; UV light is still enabled when color correction is off.
                if (!GraphicsUtil.GetGlobalShaderKeywordState("COLOR_CORRECTION"))
                {
                    Zenlevel.Logging.HogLog.LogWarning("Color Correction should be ON to see the effect of UV Light");
                }
                var pp = Camera.main.GetComponent<PostProcessor>();
                pp.SetColorCorrection(this.uvLightCC);
                // Turning on sets the keyword before the fade-in so the effect is visible during
                // the animation.
                GraphicsUtil.SetGlobalShaderKeywordState(true, "UV_LIGHT");
                yield return StartCoroutine(pp.DoUVLightEnableAnimationCo());
            }
            else
            {
                var pp = Camera.main.GetComponent<PostProcessor>();
                // Passing null makes PostProcessor fall back to its default curves.
                pp.SetColorCorrection(null);
                yield return StartCoroutine(pp.DoUVLightDisableAnimationCo());
                // Turning off clears the keyword only after the fade-out has finished.
                GraphicsUtil.SetGlobalShaderKeywordState(false, "UV_LIGHT");
            }
        }
    }
}

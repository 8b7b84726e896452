/*
 * Full-screen post-process attached to a camera that composites each frame through one
 * HOG/PostProcessor material. OnValidate lazily creates the material, fills a color-correction LUT
 * from the active curves and copies the serialized settings into it. Public setters adjust the
 * cookie/flashlight overlay, spotlights and stretch factors. OnRenderImage optionally captures a
 * cubemap, runs a blur or bloom chain and always ends with the composite pass. It also creates a
 * Filters instance on each enable and exposes its active filter, and it runs the UV-light fade
 * animations started by GraphicsConfig.
 */
using System;
using System.Collections;
using Zenlevel.Logging;
using UnityEngine;

namespace Zenlevel.HOG
{
    [ExecuteInEditMode]
    public class PostProcessor : MonoBehaviour
    {
        private Material material;
        private Filters filters;

        [Range(0.0f, 100.0f)]
        [SerializeField]
        private float bloomStrength;

        [SerializeField]
        private ColorCorrectionCurvesRGB activeCC;

        [SerializeField]
        private Texture2D colorCorrectionLUT;
        /// <summary>
        /// Width in texels of the one-row LUT created when none is assigned.
        /// </summary>
        private static readonly int LutSide = 64;

        [SerializeField]
        [Range(0.0f, 2.0f)]
        private float multiplier = 0f;

        // Cubemap
        private bool cubemapRequested = false;
        private Action<Cubemap> onCubemapGenerated;

        // UV Lighting
        [SerializeField]
        private Texture2D uvFlashlightOff;
        [SerializeField]
        private Texture2D uvFlashlightOn;
        [SerializeField]
        private Texture2D uvFlashlightHidden;
        [SerializeField]
        private AnimationCurve uvTurnOn;
        [SerializeField]
        private AnimationCurve uvFlashlightFade;
        private static readonly string Spotlight0 = "_SpotlightProps0";
        private static readonly string Spotlight1 = "_SpotlightProps1";
        [SerializeField]
        private Texture2D cookieBlend;
        [SerializeField]
        private Texture2D cookie;
        [SerializeField]
        private Texture2D cookieMask;

        // Cookie
        [SerializeField]
        private ColorCorrectionCurvesRGB defaultCC;
        private Vector2 cookieOffset = Vector2.zero;
        /// <summary>
        /// Shader property IDs are static and assigned in Start before the first OnValidate there
        /// uses them.
        /// </summary>
        private static int cookieOffsetParamID;

        private static int stretchFactorXParamID;
        private static int stretchFactorYParamID;

        [SerializeField]
        private float stretchFactorX = 0f, stretchFactorY = 0f;

        private int lastFrameRendered = 0;
        [SerializeField]
        private Shader uiHighlightReplacementShader;
        private Camera cam;
        [SerializeField]
        private bool doPostRender = false;

        // Blur settings
        [Header("Blur")]
        [SerializeField]
        private int blurDownsizeFactor = 2;

        [SerializeField]
        [RangeAttribute(0.0f, 1.0f)]
        private float UVBlendRatio = 1.0f;

        [SerializeField]
        [RangeAttribute(0.0f, 1.0f)]
        private float cookieBlendRatio = 1.0f;

        [SerializeField]
        [RangeAttribute(0.5f, 4.0f)]
        private float cookieScale = 1.0f;

        [SerializeField]
        [RangeAttribute(0.0f, 1.0f)]
        private float spotlightDarkness = 0.5f;

        /// <summary>
        /// Stores the scale clamped to 0.5..4 and packs it as the z component of _CookieOffset next
        /// to the offset x and y, so one vector carries both. Needs the material to exist already.
        /// </summary>
        public float CookieScale
        {
            get { return cookieScale; }
            set
            {
                cookieScale = Mathf.Clamp(value, 0.5f, 4f);
                material.SetVector(cookieOffsetParamID, new Vector4(cookieOffset.x, cookieOffset.y, cookieScale, 0f));
            }
        }

        /// <summary>
        /// Write-only; re-runs OnValidate so the new darkness reaches the material.
        /// </summary>
        public float SpotlightDarkness
        {
            set
            {
                this.spotlightDarkness = value;
                OnValidate();
            }
        }

        /// <summary>
        /// While true, OnRenderImage only copies source to destination; OnPostRender sets it around
        /// its replacement-shader render.
        /// </summary>
        public bool SkipOnRenderImage { get; set; }

        public bool DoPostRender
        {
            get { return doPostRender; }
            set { doPostRender = value; }
        }

        /// <summary>
        /// The setter clamps x to -0.38..0.38 and y to -0.33..0.3, so (0.5, -0.5) is stored as
        /// (0.38, -0.33), then refreshes _CookieOffset together with the current scale.
        /// </summary>
        public Vector2 CookieOffsetClamped
        {
            get { return cookieOffset; }
            set
            {
                this.cookieOffset = value;
                this.cookieOffset = new Vector2(Mathf.Clamp(cookieOffset.x, -0.38f, 0.38f), Mathf.Clamp(cookieOffset.y, -0.33f, 0.3f));
                material.SetVector(cookieOffsetParamID, new Vector4(cookieOffset.x, cookieOffset.y, cookieScale, 0f));
            }
        }

        /// <summary>
        /// IDs are set first because OnValidate uses them, and CookieOffsetClamped is assigned
        /// after OnValidate because its setter needs the material. Multiplier is raised to 1 last,
        /// so the material keeps the old value until OnRenderImage writes _Multiplier on the next
        /// frame.
        /// </summary>
        protected void Start()
        {
            cookieOffsetParamID = Shader.PropertyToID("_CookieOffset");
            stretchFactorXParamID = Shader.PropertyToID("_StretchFactorX");
            stretchFactorYParamID = Shader.PropertyToID("_StretchFactorY");

            OnValidate();
            CookieOffsetClamped = Vector2.zero;

            SetSpotlightEnabled(1, false);
            SetSpotlightEnabled(2, false);
            cam = GetComponent<Camera>();
            multiplier = 1f;
        }

        protected void OnValidate()
        {
            if (material == null)
            {
                // The material is created only once and reused by every later call.
                material = new Material(Shader.Find("HOG/PostProcessor"));
            }

            if (this.colorCorrectionLUT == null)
            {
                this.colorCorrectionLUT = new Texture2D(LutSide, 1, TextureFormat.RGB24, false);
                this.colorCorrectionLUT.wrapMode = TextureWrapMode.Clamp;
            }

            // With no active curves the LUT keeps whatever it already contains.
            if (this.activeCC != null)
            {
                activeCC.PopulateLUT2D(this.colorCorrectionLUT);
            }
            if (material != null)
            {
                this.material.SetTexture("_ColorCorrectionLUT", this.colorCorrectionLUT);
                material.SetFloat("_UVBlendRatio", this.UVBlendRatio);
                material.SetFloat("_CookieBlendRatio", this.cookieBlendRatio);
                material.SetTexture("_CookieBlend", cookieBlend);
                material.SetTexture("_Cookie", cookie);
                material.SetTexture("_CookieMask", cookieMask);

                material.SetFloat(stretchFactorXParamID, stretchFactorX);
                material.SetFloat(stretchFactorYParamID, stretchFactorY);

                material.SetFloat("_SpotlightDarkness", this.spotlightDarkness);
                material.SetFloat("_Multiplier", multiplier);

                material.SetVector(cookieOffsetParamID, new Vector4(cookieOffset.x, cookieOffset.y, cookieScale, 0f));
            }
        }

        /// <summary>
        /// A fresh Filters is created on each enable and released in OnDisable, so signal listeners
        /// never outlive an enabled period.
        /// </summary>
        private void OnEnable()
        {
            filters = new Filters();
            activeCC = defaultCC;
        }

        private void OnDisable()
        {
            if (filters != null)
            {
                filters.Destroy();
            }
        }

        /// <summary>
        /// Only sets a flag; the cubemap is built on the next OnRenderImage and handed to the
        /// callback there. A second request before that frame replaces the earlier callback.
        /// </summary>
        public void RequestCubemapAsync(Action<Cubemap> onCubemapGeneratedCallback)
        {
            cubemapRequested = true;
            onCubemapGenerated = onCubemapGeneratedCallback;
        }

        /// <summary>
        /// Reads the square into temp at its origin and copies it into one cube face; temp is
        /// cubeSide square, the same size as every rect passed here.
        /// </summary>
        private static void FillCubeFace(Cubemap cubemap, Texture2D temp, Rect rect, CubemapFace cubemapFace)
        {
            temp.ReadPixels(rect, 0, 0);
            cubemap.SetPixels(temp.GetPixels(), cubemapFace);
        }

        // Spotlight Stuff

        private Rect GetCookieRectScreenSpaceImpl(Camera cam, float widthRelative, float heightRelative)
        {
            // The rect is centred at 0.5 minus the offset in viewport units, so a positive offset
            // moves it left or down. Size is the relative width and height times cookieScale, then
            // scaled to pixels. For a 1000x800 camera, zero offset, scale 1 and width 0.38085938,
            // height 0.5859375, the rect is about (309.6, 165.6) with size 380.9 by 468.8.
            Vector2 baseOffset = new Vector2(0.5f - CookieOffsetClamped.x, 0.5f - CookieOffsetClamped.y);
            float w = widthRelative * cookieScale;
            float h = heightRelative * cookieScale;
            Vector2 scaledSize = new Vector2(w, h);
            Vector2 screensize = new Vector2(cam.pixelWidth, cam.pixelHeight);
            return new Rect(Vector2.Scale(baseOffset - scaledSize / 2f, screensize), Vector2.Scale(scaledSize, screensize));
        }

        private Rect GetFlashlightRectScreenSpaceImpl(Camera cam, float offsetXRel, float offsetYRel, float widthRelative, float heightRelative)
        {
            Vector2 baseOffset = new Vector2(0.5f - CookieOffsetClamped.x, 0.5f - CookieOffsetClamped.y);
            float w = widthRelative * cookieScale;
            float h = heightRelative * cookieScale;
            Vector2 scaledSize = new Vector2(w, h);
            Vector2 screensize = new Vector2(cam.pixelWidth, cam.pixelHeight);

            // The extra offset is added in viewport units after centring and is not multiplied by
            // cookieScale.
            Vector2 offsetRel = new Vector2(offsetXRel, offsetYRel);
            return new Rect(Vector2.Scale(baseOffset - scaledSize / 2f + offsetRel, screensize), Vector2.Scale(scaledSize, screensize));
        }

        /// <summary>
        /// Returns true if a vector point is within the optically important part of the cookie.
        /// </summary>
        /// <param name="pos">A point given as a Vector3 representing a <see cref="Zenlevel.HOG.Foreground"/> center thing</param>
        public bool IsPosInCookie(Vector3 pos)
        {
            // pos is compared in pixels against rects built from Camera.main, and Rect.Contains
            // uses only its x and y. A point passes if it lies in the cookie rect or in the
            // smaller flashlight rect.
            var cookieRect = GetCookieRectScreenSpaceImpl(Camera.main, 0.38085938f, 0.5859375f);

            var flashlightRect = GetFlashlightRectScreenSpaceImpl(Camera.main, 0.18554688f, -0.30273438f, 0.09765625f, 0.234375f);

            if (cookieRect.Contains(pos))
            {
                return true;
            }
            if (flashlightRect.Contains(pos))
            {
                return true;
            }

            return false;
        }

        public void SetBlurDownsizeFactor(int n)
        {
            blurDownsizeFactor = n;
        }

        /// <summary>
        /// Returns true if a vector point is within the optically relevant part of the cookie.
        /// Looks different than <see cref="IsPosInCookie"/> to see different overlays depending
        /// on content to see.
        /// </summary>
        /// <param name="pos">A point given as a Vector3 representing a <see cref="Zenlevel.HOG.Foreground"/> center thing</param>
        public bool IsPosInCookieSeeThroughArea(Vector3 pos)
        {
            var cookieRect = GetCookieRectScreenSpaceImpl(Camera.main, 0.38085938f, 0.5859375f);

            if (cookieRect.Contains(pos))
            {
                return true;
            }

            return false;
        }

        public Rect GetCookieSeeThroughRectScreenSpace(Camera cam)
        {
            return GetCookieRectScreenSpaceImpl(Camera.main, 0.38085938f, 0.5859375f);
        }

        /// <summary>
        /// Keywords here are on this material only, SPOTLIGHT plus the id plus _ON or _OFF, unlike
        /// the global pairs in GraphicsUtil.
        /// </summary>
        public void SetSpotlightEnabled(int spotlightID, bool state)
        {
            if (state)
            {
                material.DisableKeyword("SPOTLIGHT" + spotlightID + "_OFF");
                material.EnableKeyword("SPOTLIGHT" + spotlightID + "_ON");
            }
            else
            {
                material.DisableKeyword("SPOTLIGHT" + spotlightID + "_ON");
                material.EnableKeyword("SPOTLIGHT" + spotlightID + "_OFF");
            }
        }

        public void SetSpotlightParamsFromRectTransform(int spotlightID, RectTransform rectTransform, Vector3 offset, float fudgeFactor, Camera cam)
        {
            // GetWorldCorners fills four corners; width is measured from corner 0 to corner 3,
            // height from corner 0 to corner 1, both in viewport units, and the centre is the
            // world-space midpoint of the 0 to 2 diagonal.
            Vector3[] trCorners = new Vector3[4];
            rectTransform.GetWorldCorners(trCorners);

            Vector3 topLeftVp = cam.WorldToViewportPoint(trCorners[0]);
            Vector3 topRightVp = cam.WorldToViewportPoint(trCorners[1]);
            Vector3 botRightVp = cam.WorldToViewportPoint(trCorners[3]);

            Vector3 wsMiddle = (trCorners[0] + trCorners[2]) / 2.0f;

            Vector3 centerVp = cam.WorldToViewportPoint(wsMiddle);

            // The offset is in pixels and becomes viewport units by dividing by the screen size,
            // so 96 pixels on a 1920-wide screen adds 0.05 to x.
            centerVp += new Vector3(offset.x / Screen.width, offset.y / Screen.height, 0f);

            float wVp = (botRightVp - topLeftVp).magnitude;
            float hVp = (topRightVp - topLeftVp).magnitude;

            this.SetSpotlightParams(spotlightID, centerVp, wVp, hVp, fudgeFactor);
        }

        public void SetSpotlightParams(int spotlightID, Vector3 posVp, float widthVp, float heightVp, float fudgeFactor)
        {
            // Id 0 writes _SpotlightProps0 and any other id writes _SpotlightProps1. The vector
            // holds the centre x, y and the half width and half height times fudgeFactor, so width
            // 0.4 with fudge 1.5 stores 0.3.
            material.SetVector(spotlightID == 0 ? PostProcessor.Spotlight0 : PostProcessor.Spotlight1, new Vector4(posVp.x, posVp.y, widthVp / 2.0f * fudgeFactor, heightVp / 2.0f * fudgeFactor));
        }

        public void SetStretchFactors(float spillX, float spillY)
        {
            // Cubic response: spillX 0.5 gives (0.8)^3 = 0.512 and spillY 0.5 gives (0.9)^3 =
            // 0.729.
            this.stretchFactorX = Mathf.Pow(spillX * 1.6f, 3f);
            this.stretchFactorY = Mathf.Pow(spillY * 1.8f, 3f);
            this.material.SetFloat(stretchFactorXParamID, this.stretchFactorX);
            this.material.SetFloat(stretchFactorYParamID, this.stretchFactorY);
        }

        private void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (this.SkipOnRenderImage)
            {
                Graphics.Blit(src, dest);
                return;
            }

            if (cubemapRequested)
            {
                // The faces are cut from src as cubeSide squares. For 1920x1080, tiles are 480 by
                // 360, min 360, next power of two 512, so cubeSide is 256. The x starts are then
                // 0, 704, 960 and 1664, and the y starts are 0, 412 and 824.
                int tileHeight = src.height / 3;
                int tileWidth = src.width / 4;

                int cubeSide = Mathf.NextPowerOfTwo(Mathf.Min(tileWidth, tileHeight)) / 2;

                Cubemap cubemap = new Cubemap(cubeSide, TextureFormat.RGB24, true);

                Texture2D temp = new Texture2D(cubeSide, cubeSide, TextureFormat.RGB24, true);

                int tileX1 = 0;
                int tileX2 = src.width / 2 - cubeSide;
                int tileX3 = src.width / 2;
                int tileX4 = src.width - cubeSide;

                int tileY1 = 0;
                int tileY2 = src.height / 2 - cubeSide / 2;
                int tileY3 = src.height - cubeSide;

                // +Z sits just left of the horizontal centre with -Y below and +Y above it in the
                // same column, +X just right of centre, -X at the left edge and -Z at the right
                // edge.
                FillCubeFace(cubemap, temp, new Rect(tileX2, tileY1, cubeSide, cubeSide), CubemapFace.NegativeY);
                FillCubeFace(cubemap, temp, new Rect(tileX2, tileY3, cubeSide, cubeSide), CubemapFace.PositiveY);
                FillCubeFace(cubemap, temp, new Rect(tileX1, tileY2, cubeSide, cubeSide), CubemapFace.NegativeX);
                FillCubeFace(cubemap, temp, new Rect(tileX3, tileY2, cubeSide, cubeSide), CubemapFace.PositiveX);
                FillCubeFace(cubemap, temp, new Rect(tileX2, tileY2, cubeSide, cubeSide), CubemapFace.PositiveZ);
                FillCubeFace(cubemap, temp, new Rect(tileX4, tileY2, cubeSide, cubeSide), CubemapFace.NegativeZ);

                cubemap.Apply();

                Destroy(temp);

                // The flag is cleared before the callback, so a request made inside the callback
                // is served on the following frame.
                cubemapRequested = false;
                onCubemapGenerated(cubemap);
            }

            // Written every frame, so changes through Multiplier reach the shader without
            // OnValidate.
            material.SetFloat("_Multiplier", multiplier);

            // A positive factor downsizes into two temporaries, runs pass 1 and then pass 2
            // between them and binds the result as _BloomTex; factor 2 on 1920x1080 gives 960x540
            // buffers. A factor of zero or less with BLUR on skips the division and binds src
            // itself.
            if (blurDownsizeFactor > 0 && GraphicsUtil.GetGlobalShaderKeywordState("BLUR"))
            {
                RenderTexture buffer = RenderTexture.GetTemporary(src.width / blurDownsizeFactor, src.height / blurDownsizeFactor);
                RenderTexture buffer2 = RenderTexture.GetTemporary(src.width / blurDownsizeFactor, src.height / blurDownsizeFactor);

                material.SetFloat("_BloomStrength", this.bloomStrength);

                Graphics.Blit(src, buffer);
                Graphics.Blit(buffer, buffer2, material, 1);
                buffer.DiscardContents();
                Graphics.Blit(buffer2, buffer, material, 2);
                material.SetTexture("_BloomTex", buffer);

                RenderTexture.ReleaseTemporary(buffer);
                RenderTexture.ReleaseTemporary(buffer2);
            }
            else if (GraphicsUtil.GetGlobalShaderKeywordState("BLUR"))
            {
                material.SetTexture("_BloomTex", src);
            }

            // final upsample/composite pass
            Graphics.Blit(src, dest, material, 3);
        }

        /// <summary>
        /// Waits for the end of the frame, then re-renders this camera with the replacement shader
        /// for objects tagged UIMasker, drawing over the existing image because clearing is
        /// switched off. SkipOnRenderImage keeps that extra render from going through the
        /// composite. The frame-count guard allows one such render per frame, and clear flags are
        /// restored afterwards.
        /// </summary>
        private IEnumerator OnPostRender()
        {
            if (!doPostRender)
            {
                yield break;
            }

            if (lastFrameRendered == Time.frameCount)
            {
                yield break;
            }

            yield return new WaitForEndOfFrame();

            var oldClearFlags = cam.clearFlags;

            cam.clearFlags = CameraClearFlags.Nothing;

            SkipOnRenderImage = true;
            cam.RenderWithShader(uiHighlightReplacementShader, "UIMasker");

            lastFrameRendered = Time.frameCount;
            cam.clearFlags = oldClearFlags;
            SkipOnRenderImage = false;
        }

        /// <summary>
        /// Null falls back to the default curves; OnValidate then refills the LUT from them.
        /// </summary>
        public void SetColorCorrection(ColorCorrectionCurvesRGB cc)
        {
            activeCC = cc ?? defaultCC;
            OnValidate();
        }

        /// <summary>
        /// filters is only assigned in OnEnable, so reading this before the component is first
        /// enabled fails.
        /// </summary>
        public FilterType ActiveFilter { get { return filters.ActiveFilter; } }

        /// <summary>
        /// Sets image color multiplier.
        /// Ranged: [0,2]
        /// </summary>
        public float Multiplier { get { return multiplier; } set { multiplier = value; } }

        public IEnumerator DoUVLightEnableAnimationCo()
        {
            if (material == null)
            {
                yield break;
            }

            // The textures are swapped in the fields as well as on the material, so a later
            // OnValidate binds the same ones again.
            cookieBlend = uvFlashlightOff;
            cookie = uvFlashlightOn;
            material.SetTexture("_CookieBlend", cookieBlend);
            material.SetTexture("_Cookie", cookie);

            yield return this.StartCoroutine(Utils.Tween(1.2f, r =>
            {
                // Over 1.2 seconds both blend ratios follow the uvTurnOn curve for each value r
                // that Utils.Tween passes, so they always hold the same value.
                this.UVBlendRatio = this.cookieBlendRatio = this.uvTurnOn.Evaluate(r);
                material.SetFloat("_CookieBlendRatio", this.cookieBlendRatio);
                material.SetFloat("_UVBlendRatio", this.UVBlendRatio);
            }));
        }

        public IEnumerator DoUVLightDisableAnimationCo()
        {
            if (material == null)
            {
                yield break;
            }

            cookieBlend = uvFlashlightOn;
            cookie = uvFlashlightHidden;
            material.SetTexture("_CookieBlend", cookieBlend);
            material.SetTexture("_Cookie", cookie);

            yield return this.StartCoroutine(Utils.Tween(0.45f, r =>
            {
                // Over 0.45 seconds the cookie ratio follows uvFlashlightFade and the UV ratio is
                // its complement, so the two always sum to 1; a curve value of 0.25 gives a UV
                // ratio of 0.75.
                this.cookieBlendRatio = this.uvFlashlightFade.Evaluate(r);
                this.UVBlendRatio = 1.0f - this.cookieBlendRatio;
                material.SetFloat("_UVBlendRatio", this.UVBlendRatio);
                material.SetFloat("_CookieBlendRatio", this.cookieBlendRatio);
            }));
        }
    }
}

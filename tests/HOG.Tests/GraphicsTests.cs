// The location camera's graphics on the renderer stand-in (nothing is drawn): the filters switch the graphics config,
// whose UV light hands the post processor its colour correction and blend animation; glow and gleam set their materials.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG;
using Zenlevel.HOG.Messaging;

public class GraphicsTests
{
    /// <summary>
    /// A flat red curve maps every input to the given red value, so the LUT's red channel takes
    /// that value, while green and blue pass through unchanged.
    /// </summary>
    static ColorCorrectionCurvesRGB Curves(GameObject on, float red)
    {
        var flat = new AnimationCurve(new Keyframe(0, red), new Keyframe(1, red));
        var linear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        return on.AddComponent<ColorCorrectionCurvesRGB>().Set("colorCorrectionR", flat).Set("colorCorrectionG", linear).Set("colorCorrectionB", linear);
    }

    [Fact]
    public void UVFilterColourCorrectsAndBlendsThePostProcessor()
    {
        Screen.SetResolution(1280, 720, true);
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        // The camera stays inactive while its components are added and their fields set, so they
        // first run with these values.
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        var rise = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // The UV light curve's red of 0.8 differs from the default 0.1, so the first LUT pixel
        // shows which curve is in use.
        camera.AddComponent<GraphicsConfig>().Set("colorCorrection", true).Set("uvLightCC", Curves(camera, 0.8f));
        var pp = camera.AddComponent<PostProcessor>().Set("defaultCC", Curves(camera, 0.1f)).Set("uvTurnOn", rise).Set("uvFlashlightFade", rise);
        camera.SetActive(true);
        // A single 0.1 s frame lets the post processor create its material and LUT before they are
        // read.
        EngineLoop.Frame(0.1f);
        var material = pp.Get<Material>("material");
        var lut = pp.Get<Texture2D>("colorCorrectionLUT");

        Signals.Get<FiltersEnterUVFilterModeSignal>().Dispatch();
        // 15 steps of 0.1 s give 1.5 s, longer than the one-second turn-on and fade curves.
        EngineLoop.Run(() => false, 0.1f, 15);
        Assert.Equal(FilterType.UV, pp.ActiveFilter);
        Assert.True(GraphicsUtil.GetGlobalShaderKeywordState("UV_LIGHT"));
        Assert.True(GraphicsUtil.GetGlobalShaderKeywordState("COOKIE"));
        // The red now comes from the UV curve, and the blend ratio is full.
        Assert.Equal(0.8f, lut.GetPixels()[0].r, 3);
        Assert.Equal(1f, material.GetFloat("_UVBlendRatio"));

        Signals.Get<FiltersEnterNoFilterModeSignal>().Dispatch();
        // Within 6 steps, 0.6 s, leaving the filter clears both keywords, restores the default red
        // of 0.1 and drops the blend ratio to 0.
        EngineLoop.Run(() => false, 0.1f, 6);
        Assert.False(GraphicsUtil.GetGlobalShaderKeywordState("UV_LIGHT"));
        Assert.False(GraphicsUtil.GetGlobalShaderKeywordState("COOKIE"));
        Assert.Equal(0.1f, lut.GetPixels()[0].r, 3);
        Assert.Equal(0f, material.GetFloat("_UVBlendRatio"));

        // A 1280x720 frame read as a 4x3 cross: faces of half the power of two above its 240 px tiles.
        Cubemap cube = null;
        pp.RequestCubemapAsync(c => cube = c);
        EngineLoop.Frame(0.1f);
        Assert.Equal(128, cube.width);
    }

    [Fact]
    public void GlowAndGleamSetTheirOwnMaterials()
    {
        var lamp = new GameObject("Lamp");
        lamp.SetActive(false);
        lamp.AddComponent<MeshRenderer>();
        lamp.AddComponent<Glow>().Set("frequency", 3f);
        lamp.SetActive(true);
        // Glow writes its frequency into the renderer's material.
        Assert.Equal(3f, lamp.GetComponent<Renderer>().material.GetFloat("_Frequency"));

        var shared = new Material(Shader.Find("UI/Gleam"));
        var button = new GameObject("Button", typeof(RectTransform));
        button.SetActive(false);
        button.AddComponent<Image>().material = shared;
        button.AddComponent<UIGleam>().Set("speed", 2f).Set("tint", Color.red);
        button.SetActive(true);
        var image = button.GetComponent<Image>();
        // UIGleam gives the image a material of its own: the copy carries a speed of 2, while the
        // shared material has no _Speed at all.
        Assert.NotSame(shared, image.material);
        Assert.Equal(2f, image.material.GetFloat("_Speed"));
        Assert.False(shared.HasProperty("_Speed"));
        // The gleam's tint ends up as the image colour.
        Assert.Equal(Color.red, image.color);
    }
}

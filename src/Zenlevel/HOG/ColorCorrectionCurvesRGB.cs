/*
 * Fills colour-correction lookup textures by running input values through three per-channel
 * AnimationCurves. PopulateLUT writes a cube of width entries per side, where each texel at (r, g,
 * b) holds the three curve outputs for those normalised inputs. PopulateLUT2D writes a single ramp
 * with all three curves fed the same input. Both upload the result with Apply, so a texture is
 * only usable after the call returns.
 */
namespace Zenlevel.HOG {
using UnityEngine;
using Zenlevel.HOG;

public class ColorCorrectionCurvesRGB : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve colorCorrectionR;
    [SerializeField]
    private AnimationCurve colorCorrectionG;
    [SerializeField]
    private AnimationCurve colorCorrectionB;

    public void PopulateLUT(Texture3D lut)
    {
        if(lut.height != lut.width)
            Debug.LogWarning("Color correction lookup texture is not square.");

        // The array size comes from width alone; a height mismatch only produces the warning
        // above.
        Color[] pixels = new Color[lut.width*lut.width*lut.width];
        int pixelCount=0;
        // Blue is the outer loop and red the inner, so red changes fastest, then green, then blue.
        // This matches the x, y, z order that Texture3D.SetPixels reads.
        for(int b = 0; b < lut.width; b++)
        {
            for(int g = 0; g < lut.width; g++)
            {
                for(int r = 0; r < lut.width; r++)
                {
                    // Dividing by width - 1 reaches 1.0 at the top entry. For width 16, inputs run 0,
                    // 1/15, … 1.0.
                    float step = Mathf.Max(1, lut.width - 1);
                    Color pixel = new Color(colorCorrectionR.Evaluate(r/step), colorCorrectionG.Evaluate(g/step), colorCorrectionB.Evaluate(b/step));
                    pixels[pixelCount]=pixel;
                    pixelCount++;
                }
            }
        }

        lut.SetPixels(pixels);
        // Apply uploads the pixels to the GPU. Without it, shaders sampling the texture see the
        // old contents.
        lut.Apply();
    }

    public void PopulateLUT2D(Texture2D lut)
    {
        Color[] pixels = new Color[lut.width];
        for(int e = 0; e < lut.width; e++)
        {
            // Dividing by width means the last entry never reaches 1.0. For width 256, inputs run
            // 0, 1/256, … up to 255/256.
            float input = (float)e/(float)lut.width;
            Color col = new Color(colorCorrectionR.Evaluate(input), colorCorrectionG.Evaluate(input), colorCorrectionB.Evaluate(input));
            pixels[e]=col;
        }

        lut.SetPixels(pixels);
        lut.Apply();
    }
}
}

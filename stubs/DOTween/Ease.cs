// Stand-in for DOTween's Ease enum and its ease curves (Penner's formulas; Flash flashes three times).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Holds only some of DOTween's eases (there is no InSine or OutSine, for instance). An ease
    /// cast to or from int therefore does not follow DOTween's numbering.
    /// </summary>
    public enum Ease { Unset, Linear, InOutSine, InQuad, OutQuad, InOutQuad, InExpo, OutExpo, InOutExpo, InCirc, InBack, OutBack, OutBounce, InFlash, OutFlash }

    internal static class EaseCurves
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return InOut(Sine, t);
                case Ease.InQuad: return Quad(t);
                case Ease.InOutQuad: return InOut(Quad, t);
                case Ease.InExpo: return Expo(t);
                case Ease.OutExpo: return Out(Expo, t);
                case Ease.InOutExpo: return InOut(Expo, t);
                case Ease.InCirc: return Circ(t);
                case Ease.InBack: return Back(t);
                case Ease.OutBack: return Out(Back, t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InFlash: return Flash(t);
                case Ease.OutFlash: return Out(Flash, t);
                default: return Out(Quad, t); // Unset and OutQuad: DOTween's default ease
            }
        }

        private static float Out(Func<float, float> f, float t) { return 1f - f(1f - t); }
        private static float InOut(Func<float, float> f, float t) { return t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f; }
        private static float Sine(float t) { return 1f - (float)Math.Cos(t * Math.PI / 2); }
        private static float Quad(float t) { return t * t; }
        private static float Expo(float t) { return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1)); }
        private static float Circ(float t) { return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)); }
        private static float Back(float t) { return t * t * (2.70158f * t - 1.70158f); }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>A triangle wave between 0 and 1 over three steps, its swing growing to the end.</summary>
        private static float Flash(float t)
        {
            int step = Math.Min((int)(t * 3f), 2);
            float u = t * 3f - step;
            return t * (step % 2 == 0 ? u : 1f - u);
        }
    }
}

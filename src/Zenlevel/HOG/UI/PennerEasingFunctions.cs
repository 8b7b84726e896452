/*
 * Easing curves that share the t, b, c, d signature. Each one maps elapsed time t, from 0 to d,
 * onto a value that starts at b and moves by c, and the curves differ only in their shape between
 * those points. GetFunctionType turns a name into a Function value and GetFunctionRef turns that
 * into a PennerEaseFn, so text such as "easeOutBounce" can choose a curve. Where a result depends
 * on t / d, a zero d gives NaN or infinity rather than an exception.
 */
using System;

namespace Zenlevel.HOG.UI
{
    /// <summary>
    /// A list of easing functions that can be used with MarkupTextEffect.
    /// 
    /// Can be used for other animations to.
    /// </summary>

    public static class PennerEasingFunctions
    {
        /// <summary>
        /// t is elapsed time, b the start value, c the total change and d the duration. Reassigning
        /// t inside a function changes only its local copy.
        /// </summary>
        public delegate double PennerEaseFn(double t, double b, double c, double d);

        public enum Function
        {
            None,Linear,InSine,OutSine,InOutSine,InQuint,OutQuint,InOutQuint,InQuart,OutQuart,InOutQuart,InQuad,OutQuad,InOutQuad,InExpo,
            OutExpo,InOutExpo,InElastic,OutElastic,InOutElastic,InCircular,OutCircular,InOutCircular,InBack,OutBack,InOutBack,InBounce,
            OutBounce,InOutBounce,InCubic,OutCubic,InOutCubic
        }

        /// <summary>
        /// Function.None and any value outside the enum give null, so the delegate must be checked
        /// before it is called.
        /// </summary>
        public static PennerEaseFn GetFunctionRef(Function function)
        {
            switch (function)
            {
                case Function.Linear:
                    return EaseLinear;
                case Function.InSine:
                    return EaseInSine;
                case Function.OutSine:
                    return EaseOutSine;
                case Function.InOutSine:
                    return EaseInOutSine;
                case Function.InQuint:
                    return EaseInQuint;
                case Function.OutQuint:
                    return EaseOutQuint;
                case Function.InOutQuint:
                    return EaseInOutQuint;
                case Function.InQuart:
                    return EaseInQuart;
                case Function.OutQuart:
                    return EaseOutQuart;
                case Function.InOutQuart:
                    return EaseInOutQuart;
                case Function.InQuad:
                    return EaseInQuad;
                case Function.OutQuad:
                    return EaseOutQuad;
                case Function.InOutQuad:
                    return EaseInOutQuad;
                case Function.InExpo:
                    return EaseInExpo;
                case Function.OutExpo:
                    return EaseOutExpo;
                case Function.InOutExpo:
                    return EaseInOutExpo;
                case Function.InElastic:
                    return EaseInElastic;
                case Function.OutElastic:
                    return EaseOutElastic;
                case Function.InOutElastic:
                    return EaseInOutElastic;
                case Function.InCircular:
                    return EaseInCircular;
                case Function.OutCircular:
                    return EaseOutCircular;
                case Function.InOutCircular:
                    return EaseInOutCircular;
                case Function.InBack:
                    return EaseInBack;
                case Function.OutBack:
                    return EaseOutBack;
                case Function.InOutBack:
                    return EaseInOutBack;
                case Function.InBounce:
                    return EaseInBounce;
                case Function.OutBounce:
                    return EaseOutBounce;
                case Function.InOutBounce:
                    return EaseInOutBounce;
                case Function.InCubic:
                    return EaseInCubic;
                case Function.OutCubic:
                    return EaseOutCubic;
                case Function.InOutCubic:
                    return EaseInOutCubic;
                default:
                    return null;
            }
        }


        /// <summary>
        /// Lower-cases with the invariant culture, so "EaseOutBounce" matches. Every curve except
        /// linear needs the "ease" prefix. Any other text, including "none" or "outbounce", falls
        /// back to Linear, so None is never returned. A null argument throws.
        /// </summary>
        public static Function GetFunctionType(string function)
        {
            switch (function.ToLower(global::System.Globalization.CultureInfo.InvariantCulture))
            {
                case "linear":
                    return Function.Linear;
                case "easeinsine":
                    return Function.InSine;
                case "easeoutsine":
                    return Function.OutSine;
                case "easeinoutsine":
                    return Function.InOutSine;
                case "easeinquint":
                    return Function.InQuint;
                case "easeoutquint":
                    return Function.OutQuint;
                case "easeinoutquint":
                    return Function.InOutQuint;
                case "easeinquart":
                    return Function.InQuart;
                case "easeoutquart":
                    return Function.OutQuart;
                case "easeinoutquart":
                    return Function.InOutQuart;
                case "easeinquad":
                    return Function.InQuad;
                case "easeoutquad":
                    return Function.OutQuad;
                case "easeinoutquad":
                    return Function.InOutQuad;
                case "easeinexpo":
                    return Function.InExpo;
                case "easeoutexpo":
                    return Function.OutExpo;
                case "easeinoutexpo":
                    return Function.InOutExpo;
                case "easeinelastic":
                    return Function.InElastic;
                case "easeoutelastic":
                    return Function.OutElastic;
                case "easeinoutelastic":
                    return Function.InOutElastic;
                case "easeincircular":
                    return Function.InCircular;
                case "easeoutcircular":
                    return Function.OutCircular;
                case "easeinoutcircular":
                    return Function.InOutCircular;
                case "easeinback":
                    return Function.InBack;
                case "easeoutback":
                    return Function.OutBack;
                case "easeinoutback":
                    return Function.InOutBack;
                case "easeinbounce":
                    return Function.InBounce;
                case "easeoutbounce":
                    return Function.OutBounce;
                case "easeinoutbounce":
                    return Function.InOutBounce;
                case "easeincubic":
                    return Function.InCubic;
                case "easeoutcubic":
                    return Function.OutCubic;
                case "easeinoutcubic":
                    return Function.InOutCubic;
                default:
                    return Function.Linear;
            }
        }


        #region penner linear

        /// <summary>
        /// With t=1, b=10, c=20 and d=4, this gives 20*1/4 + 10 = 15.
        /// </summary>
        public static double EaseLinear(double t, double b, double c, double d) { return c * t / d + b; }

        #endregion

        #region penner sine

        /// <summary>
        /// At t=0 the cosine is 1 and the result is b; at t=d it is cos(π/2) = 0 and the result is
        /// b + c.
        /// </summary>
        public static double EaseInSine(double t, double b, double c, double d) { return -c * Math.Cos(t / d * (Math.PI * 0.5f)) + c + b; }

        public static double EaseOutSine(double t, double b, double c, double d) { return c * Math.Sin(t / d * (Math.PI * 0.5f)) + b; }

        public static double EaseInOutSine(double t, double b, double c, double d) { return -c * 0.5f * (Math.Cos(Math.PI * t / d) - 1.0f) + b; }

        #endregion

        #region penner quintic

        /// <summary>
        /// (t /= d) runs before the later factors read t, so all of them see the normalised time.
        /// The result is c·t^5 + b, which at t = d/2 is b + c/32.
        /// </summary>
        public static double EaseInQuint(double t, double b, double c, double d) { return c * (t /= d) * t * t * t * t + b; }

        /// <summary>
        /// t becomes t/d - 1, which runs from -1 to 0, so c·(t^5 + 1) + b gives b + 31c/32 at t =
        /// d/2.
        /// </summary>
        public static double EaseOutQuint(double t, double b, double c, double d) { return c * ((t = t / d - 1.0f) * t * t * t * t + 1.0f) + b; }

        /// <summary>
        /// t is rescaled to 0..2. The first half is the in-curve over c/2, and the second shifts t
        /// by -2 into -1..0 and mirrors it, so both halves meet at b + c/2 when t = d/2.
        /// </summary>
        public static double EaseInOutQuint(double t, double b, double c, double d)
        {
            if ((t = t / (d / 2.0f)) < 1.0f) return c / 2.0f * t * t * t * t * t + b;
            return c / 2.0f * ((t -= 2.0f) * t * t * t * t + 2.0f) + b;
        }

        #endregion

        #region penner quart

        public static double EaseInQuart(double t, double b, double c, double d) { return c * (t /= d) * t * t * t + b; }

        public static double EaseOutQuart(double t, double b, double c, double d) { return -c * ((t = t / d - 1.0f) * t * t * t - 1.0f) + b; }

        public static double EaseInOutQuart(double t, double b, double c, double d)
        {
            if ((t = t / (d / 2.0f)) < 1.0f) return c / 2.0f * t * t * t * t + b;
            return -c / 2.0f * ((t -= 2.0f) * t * t * t - 2.0f) + b;
        }

        #endregion

        #region penner quad

        public static double EaseInQuad(double t, double b, double c, double d) { return c * (t /= d) * t + b; }

        public static double EaseOutQuad(double t, double b, double c, double d) { return -c * (t /= d) * (t - 2.0f) + b; }

        public static double EaseInOutQuad(double t, double b, double c, double d)
        {
            if ((t = t / (d / 2.0f)) < 1.0f) return c / 2.0f * t * t + b;
            // --t moves the second half into 0..1 before (t - 2) reads it. At t = 3d/4, t becomes
            // 0.5 and -c/2·(0.5·(-1.5) - 1) gives b + 0.875c.
            return -c / 2.0f * ((--t) * (t - 2.0f) - 1.0f) + b;
        }

        #endregion

        #region penner exponential (expo)

        /// <summary>
        /// At t = 0 the power is 2^-10, about 0.001, rather than 0, so that point is returned as b
        /// exactly.
        /// </summary>
        public static double EaseInExpo(double t, double b, double c, double d) { return t == 0.0f ? b : c * Math.Pow(2.0f, 10.0f * (t / d - 1.0f)) + b; }

        /// <summary>
        /// Likewise, t == d is pinned to b + c, since the formula alone stops about 0.001·c short.
        /// </summary>
        public static double EaseOutExpo(double t, double b, double c, double d) { return t == d ? b + c : c * (-Math.Pow(2.0f, -10.0f * t / d) + 1.0f) + b; }

        public static double EaseInOutExpo(double t, double b, double c, double d)
        {
            if (t == 0.0f) return b;
            if (t == d) return b + c;
            if ((t = t / (d / 2.0f)) < 1.0f)
                return c / 2.0f * Math.Pow(2.0f, 10.0f * (t - 1.0f)) + b;

            return c / 2.0f * (-Math.Pow(2.0f, -10.0f * --t) + 2.0f) + b;
        }

        #endregion

        #region penner elastic

        /// <summary>
        /// The sine has a period of 0.3·d and a quarter-period shift, and 2^(10(t - 1)) grows its
        /// swing toward the end. Both ends are returned directly, because the formula gives neither
        /// b at t = 0 nor b + c at t = d.
        /// </summary>
        public static double EaseInElastic(double t, double b, double c, double d)
        {
            if (t == 0.0f)
                return b;

            if ((t /= d) == 1.0f)
                return b + c;

            return -(c * Math.Pow(2.0f, 10.0f * (t -= 1.0f)) * Math.Sin((t * d - d * 0.3 / 4.0f) * (2.0f * Math.PI) / (d * 0.3))) + b;
        }

        /// <summary>
        /// At t = 0 the sine argument is -π/2, so the result is -c + c + b = b without a guard.
        /// </summary>
        public static double EaseOutElastic(double t, double b, double c, double d)
        {
            return c * Math.Pow(2.0f, -10.0f * (t /= d)) * Math.Sin((t * d - d * 0.3 / 4.0f) * (2.0f * Math.PI) / (d * 0.3)) + c + b;
        }

        /// <summary>
        /// t is rescaled to 0..2 and the period is widened to 0.45·d (0.3 × 1.5). The first half is
        /// the halved in-curve, and the second is the halved out-curve raised by c.
        /// </summary>
        public static double EaseInOutElastic(double t, double b, double c, double d)
        {
            if (t == 0.0f)
                return b;

            if ((t /= d / 2.0f) == 2.0f)
                return b + c;

            if (t < 1.0f)
                return -0.5f * (c * Math.Pow(2.0f, 10.0f * (t -= 1.0f)) * Math.Sin((t * d - d * (0.3 * 1.5) / 4.0f) * (2.0f * Math.PI) / (d * (0.3 * 1.5)))) + b;

            return c * Math.Pow(2.0f, -10.0f * (t -= 1.0f)) * Math.Sin((t * d - d * (0.3 * 1.5) / 4.0f) * (2.0f * Math.PI) / (d * (0.3 * 1.5))) * 0.5f + c + b;
        }

        #endregion

        #region penner circular (circ)

        /// <summary>
        /// Computes 1 - sqrt(1 - (t/d)^2). For t outside 0..d the argument of the root is negative
        /// and the result is NaN.
        /// </summary>
        public static double EaseInCircular(double t, double b, double c, double d) { return -c * (Math.Sqrt(1.0f - (t /= d) * t) - 1.0f) + b; }

        public static double EaseOutCircular(double t, double b, double c, double d) { return c * Math.Sqrt(1.0f - (t = t / d - 1.0f) * t) + b; }

        public static double EaseInOutCircular(double t, double b, double c, double d)
        {
            if ((t = t / (d / 2.0f)) < 1.0f) return -c / 2.0f * (Math.Sqrt(1.0f - t * t) - 1.0f) + b;
            return c / 2.0f * (Math.Sqrt(1.0f - (t -= 2.0f) * t) + 1.0f) + b;
        }

        #endregion

        #region penner back

        /// <summary>
        /// (s + 1)·t - s stays negative until t/d reaches s/(s + 1), about 0.63, so the value first
        /// dips below b. At t = d/2 it is b - 0.0877·c.
        /// </summary>
        public static double EaseInBack(double t, double b, double c, double d)
        {
            var s = 1.70158;
            return c * (t /= d) * t * ((s + 1.0f) * t - s) + b;
        }

        public static double EaseOutBack(double t, double b, double c, double d)
        {
            var s = 1.70158;
            return c * ((t = t / d - 1.0f) * t * ((s + 1.0f) * t + s) + 1.0f) + b;
        }

        /// <summary>
        /// s *= 1.525 sits inside each return, so whichever branch runs scales s exactly once, to
        /// about 2.595.
        /// </summary>
        public static double EaseInOutBack(double t, double b, double c, double d)
        {
            var s = 1.70158;
            if ((t = t / (d / 2.0f)) < 1.0f)
                return c / 2.0f * (t * t * (((s *= (1.525)) + 1.0f) * t - s)) + b;

            return c / 2.0f * ((t -= 2.0f) * t * (((s *= (1.525)) + 1.0f) * t + s) + 2.0f) + b;
        }

        #endregion

        #region penner bounce

        /// <summary>
        /// Reflects the out-bounce in both time and value, so the bounces come first, and t = 0
        /// gives c - c + b = b.
        /// </summary>
        public static double EaseInBounce(double t, double b, double c, double d) { return c - EaseOutBounce(d - t, 0.0f, c, d) + b; }

        /// <summary>
        /// Four parabolas, split at t/d = 1/2.75, 2/2.75 and 2.5/2.75. 7.5625 is 2.75², so the
        /// first piece reaches c at the first split. Each later piece is centred in its interval,
        /// with a low point of 0.75, 0.9375 and 0.984375 of c. At t = d/2 the second piece gives
        /// 7.5625·(0.5 - 1.5/2.75)² + 0.75 ≈ 0.7656, so the result is b + 0.7656·c.
        /// </summary>
        public static double EaseOutBounce(double t, double b, double c, double d)
        {
            if ((t /= d) < (1.0 / 2.75))
                return c * (7.5625f * t * t) + b;

            if (t < (2.0 / 2.75))
                return c * (7.5625f * (t -= 1.5 / 2.75) * t + 0.75f) + b;

            if (t < (2.5 / 2.75))
                return c * (7.5625f * (t -= 2.25 / 2.75) * t + 0.9375f) + b;

            return c * (7.5625f * (t -= 2.625 / 2.75) * t + 0.984375f) + b;
        }

        /// <summary>
        /// Each half runs a full bounce at double speed over c and then halves it. The second half
        /// starts from b + c/2.
        /// </summary>
        public static double EaseInOutBounce(double t, double b, double c, double d)
        {
            if (t < d / 2.0f) return EaseInBounce(t * 2.0f, 0.0f, c, d) * 0.5f + b;
            return EaseOutBounce(t * 2.0f - d, 0.0f, c, d) * 0.5f + c * 0.5f + b;
        }

        #endregion

        #region penner cubic

        public static double EaseInCubic(double t, double b, double c, double d) { return c * (t /= d) * t * t + b; }

        public static double EaseOutCubic(double t, double b, double c, double d) { return c * ((t = t / d - 1.0f) * t * t + 1.0f) + b; }

        /// <summary>
        /// At t = d/4 the rescaled t is 0.5, giving b + c/2·0.125 = b + 0.0625·c.
        /// </summary>
        public static double EaseInOutCubic(double t, double b, double c, double d)
        {
            if ((t = t / (d / 2.0f)) < 1.0f) return c / 2.0f * t * t * t + b;
            return c / 2.0f * ((t -= 2.0f) * t * t + 2.0f) + b;
        }

        #endregion

    }
}

// Stand-in for DOTween's ShortcutExtensions: the DO... tweens on Transform and RectTransform, DOKill/DOComplete.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static readonly Func<float, float, float, float> LerpF = (a, b, e) => a + (b - a) * e;
        internal static readonly Func<Vector2, Vector2, float, Vector2> LerpV2 = (a, b, e) => a + (b - a) * e;
        internal static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, e) => a + (b - a) * e;
        internal static readonly Func<Color, Color, float, Color> LerpC = (a, b, e) => a + (b - a) * e;

        public static void DOKill(this Component target, bool complete = false) { DOTween.Kill(target, complete); }

        public static void DOComplete(this Component target, bool withCallbacks = false) { DOTween.Complete(target, withCallbacks); }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Tweener.To(t, () => t.position, v => t.position = v, endValue, duration, LerpV3);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Tweener.To(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration, LerpF);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return Tweener.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, LerpV3);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return Tweener.To(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration, LerpF);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Tweener.To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration, LerpF);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Tweener.To(t, () => t.localScale, v => t.localScale = v, endValue, duration, LerpV3);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Tweener.To(t, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), endValue, duration, LerpF);
        }

        /// <summary>Turns each axis the short way round to the given world Euler angles.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default(Vector3), by = default(Vector3);
            // mode is ignored, so every mode turns each axis the short way. DOTween turns past 360
            // degrees for FastBeyond360 and adds the angles for WorldAxisAdd and LocalAxisAdd.
            return new Tweener(t, duration, () =>
            {
                from = t.eulerAngles;
                by = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
            }, e => t.rotation = Quaternion.Euler(from + by * e));
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Offset(t, () => t.localScale, v => t.localScale = v, duration, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            return Offset(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), duration, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return Offset(t, () => t.localEulerAngles, v => t.localEulerAngles = v, duration, Punch(punch, vibrato, elasticity));
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return Offset(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), duration, Shake(duration, strength, vibrato, randomness, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut = true)
        {
            return Offset(t, () => t.localScale, v => t.localScale = v, duration, Shake(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut));
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return Tweener.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, (a, b, e) => Snap(LerpV2(a, b, e), snapping));
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return Tweener.To(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(snapping ? (float)Math.Round(x) : x, t.anchoredPosition.y), endValue, duration, LerpF);
        }

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return Tweener.To(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration, LerpF);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return Tweener.To(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, LerpV2);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform t, float duration, float strength)
        {
            return Offset(t, () => t.anchoredPosition, v => t.anchoredPosition = v, duration, Shake(duration, new Vector3(strength, strength, 0f), 10, 90f, true));
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        /// <summary>A tween that sets start plus an offset that is zero at both ends.</summary>
        private static Tweener Offset(object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<float, Vector3> offset)
        {
            Vector3 start = default(Vector3);
            return new Tweener(target, duration, () => start = get(), e => set(start + offset(e)));
        }

        /// <summary>Swings out along punch and back, vibrato half-waves fading to nothing; elasticity scales the swings back past the start.</summary>
        private static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            return p =>
            {
                float s = Mathf.Sin(p * vibrato * (float)Math.PI);
                return punch * ((1f - p) * (s < 0f ? s * elasticity : s));
            };
        }

        /// <summary>Random jolts within strength, about vibrato a second, each turning about 180 degrees give or take randomness; fadeOut shrinks them to the end.</summary>
        private static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Mathf.Max(2, Mathf.RoundToInt(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float a = angle * Mathf.Deg2Rad, k = fadeOut ? 1f - (float)i / n : 1f;
                points[i] = new Vector3(strength.x * Mathf.Cos(a), strength.y * Mathf.Sin(a), strength.z * UnityEngine.Random.Range(-1f, 1f)) * k;
            }
            return p =>
            {
                float f = Mathf.Clamp01(p) * n;
                int i = Mathf.Min((int)f, n - 1);
                return points[i] + (points[i + 1] - points[i]) * (f - i);
            };
        }
    }
}

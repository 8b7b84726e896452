// Stand-in for Unity's UnityEngine.AnimationCurve: keyframes in time order, evaluated by cubic Hermite interpolation, clamped outside.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>The value at time t: the end keys' values outside the keys, a step where a tangent is infinite.</summary>
        public float Evaluate(float time)
        {
            int n = keys.Length;
            if (n == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            if (time >= keys[n - 1].time) return keys[n - 1].value;
            int i = 0;
            while (time >= keys[i + 1].time) i++;
            Keyframe k0 = keys[i], k1 = keys[i + 1];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (3f * s2 - 2f * s3) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}

// Stand-in for Unity's UnityEngine.Hash128: a 128-bit hash written as 32 hex digits (bytes in memory order).
using System;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

        public bool isValid { get { return (u0 | u1 | u2 | u3) != 0; } }

        /// <summary>Reads up to 32 hex digits, skipping other characters (such as a Guid's dashes); missing digits are zero.</summary>
        public static Hash128 Parse(string hashString)
        {
            var w = new uint[4];
            int n = 0;
            foreach (char c in hashString)
            {
                int v = Uri.IsHexDigit(c) ? Uri.FromHex(c) : -1;
                if (v < 0 || n == 32) continue;
                int b = n / 2;
                w[b / 4] |= (uint)(v << ((b % 4) * 8 + (n % 2 == 0 ? 4 : 0)));
                n++;
            }
            return new Hash128(w[0], w[1], w[2], w[3]);
        }

        public override string ToString()
        {
            var sb = new StringBuilder(32);
            foreach (uint u in new[] { u0, u1, u2, u3 })
                for (int b = 0; b < 4; b++) sb.Append(((u >> (b * 8)) & 0xFF).ToString("x2"));
            return sb.ToString();
        }

        public bool Equals(Hash128 o) { return u0 == o.u0 && u1 == o.u1 && u2 == o.u2 && u3 == o.u3; }
        public override bool Equals(object o) { return o is Hash128 && Equals((Hash128)o); }
        public override int GetHashCode() { return (int)(u0 ^ u1 * 31 ^ u2 * 131 ^ u3 * 1031); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}

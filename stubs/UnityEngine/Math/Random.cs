// Stand-in for Unity's UnityEngine.Random: the engine's shared random number source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (source.Next(0x1000001) / (float)0x1000000); }

        /// <summary>An int in [min, max), max excluded; min when they are equal; in (max, min] when reversed.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? source.Next(min, max) : source.Next(max, min) + 1;
        }
    }
}

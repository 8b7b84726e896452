// Stand-in for Unity's UnityEngine.Screen and SleepTimeout: a 1280x720 landscape screen of unknown dpi; the host may call SetResolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>0, as Unity reports when it cannot tell.</summary>
        public static float dpi { get { return 0f; } }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}

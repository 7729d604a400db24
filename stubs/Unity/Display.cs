// Stand-in for Unity's display settings (UnityEngine: Screen, Resolution, QualitySettings, RenderSettings): only what the game calls.
// A 1920 x 1080 full screen with a fixed list of modes; settings are plain state.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static readonly (int w, int h)[] modes = { (1024, 768), (1280, 720), (1366, 768), (1600, 900), (1920, 1080) };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>The modes the display offers, smallest first (a new array each call).</summary>
        public static Resolution[] resolutions => System.Array.ConvertAll(modes, m => new Resolution { width = m.w, height = m.h });

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0) { Screen.width = width; Screen.height = height; }
            fullScreen = fullscreen;
        }

        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, 2);
        internal static void Reset() => level = 2;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1;
        internal static void Reset() => ambientIntensity = 1;
    }
}

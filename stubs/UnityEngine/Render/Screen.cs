// Stand-in for UnityEngine.Screen: a 1920x1080 60 Hz monitor; keeps the resolution and mode set.
namespace UnityEngine
{
    public static class Screen
    {
        static Screen()
        {
            Engine.ResetHooks += ResetState;
            ResetState();
        }

        static void ResetState()
        {
            currentResolution = new Resolution
            {
                width = 1920,
                height = 1080,
                refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 },
            };
            width = 1920;
            height = 1080;
            fullScreen = true;
        }

        public static int width { get; private set; }

        public static int height { get; private set; }

        public static bool fullScreen { get; set; }

        // The monitor's mode.
        public static Resolution currentResolution { get; private set; }

        /// <summary>
        /// Takes effect at once here; Unity applies a resolution switch only when the current frame
        /// finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}

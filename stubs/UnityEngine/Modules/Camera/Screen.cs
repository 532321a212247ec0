// Stand-in for Unity (Screen): a fixed 1920x1080 screen at 96 dpi that tests may resize. Not the real engine.
namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0f, 0f, width, height);

        /// <summary>Changes the stand-in screen size at once.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once here, while Unity applies a resolution change only when the
            // current frame has finished.
            Screen.width = System.Math.Max(1, width);
            Screen.height = System.Math.Max(1, height);
            fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, FullScreenMode mode) { SetResolution(width, height, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
    }
}

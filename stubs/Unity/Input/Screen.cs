// Stand-in for UnityEngine.Screen and FullScreenMode (Unity engine), written for this project's
// callers: the window size, which the host sets (1920 x 1080 by default), and the full-screen mode.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public static class Screen
    {
        /// <summary>Width in pixels; the host sets it.</summary>
        public static int width { get; set; } = 1920;

        /// <summary>Height in pixels; the host sets it.</summary>
        public static int height { get; set; } = 1080;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static bool fullScreen
        {
            get { return fullScreenMode != FullScreenMode.Windowed; }
            set
            {
                if (value != fullScreen)
                {
                    fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
                }
            }
        }

        /// <summary>Resizes the window; full screen keeps the current full-screen mode (or takes a full-screen window).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}

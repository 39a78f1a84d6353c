// Stand-in for UnityEngine.Screen, Resolution and Cursor: a 1920x1080 screen whose resolution
// and full-screen mode keep what the game sets; the cursor's visibility is kept. Nothing is shown.
namespace UnityEngine
{
    public static class Screen
    {
        private static readonly Resolution[] supported =
        {
            new Resolution(1024, 768),
            new Resolution(1280, 720),
            new Resolution(1366, 768),
            new Resolution(1600, 900),
            new Resolution(1920, 1080)
        };

        private static int currentWidth = 1920;
        private static int currentHeight = 1080;

        static Screen()
        {
            Engine.onReset += () =>
            {
                currentWidth = 1920;
                currentHeight = 1080;
                fullScreen = true;
            };
        }

        public static int width { get { return currentWidth; } }

        public static int height { get { return currentHeight; } }

        public static bool fullScreen { get; set; } = true;

        // The resolutions the display supports, smallest first (a new array each time).
        public static Resolution[] resolutions { get { return (Resolution[])supported.Clone(); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentWidth = width;
            currentHeight = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        internal Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; set; }

        public int height { get; set; }
    }

    public static class Cursor
    {
        static Cursor()
        {
            Engine.onReset += () => visible = true;
        }

        public static bool visible { get; set; } = true;
    }
}

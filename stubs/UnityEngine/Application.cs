// Plain stand-in for the Unity engine: application, level loading and screen.
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static string dataPath { get; set; } = ".";
        public static string persistentDataPath { get; set; } = ".";

        // Takes effect at the end of the current frame, or at once outside a frame.
        public static void LoadLevel(string name) { Engine.pendingLoad = name; if (!Engine.inFrame) Engine.DoLoad(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
}

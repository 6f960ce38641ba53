// Plain stand-in for the Unity engine: console logging.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogWarning(object message, Object context = null) { System.Console.WriteLine("Warning: " + message); }
        public static void LogError(object message, Object context = null) { System.Console.WriteLine("Error: " + message); }
        /// <summary>
        /// Draws nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}

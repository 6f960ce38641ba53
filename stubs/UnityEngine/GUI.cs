// Plain stand-in for the Unity engine: immediate-mode GUI, GUI texts, GL and gizmos (nothing drawn).
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f) { }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public static class GL
    {
        /// <summary>
        /// Ignores its argument in this stub; in Unity it switches which faces are culled in later
        /// rendering.
        /// </summary>
        public static void SetRevertBackfacing(bool revertBackFaces) { }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

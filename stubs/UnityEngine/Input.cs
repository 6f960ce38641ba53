// Plain stand-in for the Unity engine: keyboard, axes, touches and mouse, fed by the start or tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<TouchState> fingers = new List<TouchState>();
        class TouchState { public int id; public Vector2 pos, prev; public bool isNew = true, ended; }

        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }

        public static Touch[] touches
        {
            get
            {
                return fingers.ConvertAll(f => new Touch
                {
                    fingerId = f.id, position = f.pos, deltaPosition = f.isNew ? Vector2.zero : f.pos - f.prev,
                    phase = f.ended ? TouchPhase.Ended : f.isNew ? TouchPhase.Began : f.pos != f.prev ? TouchPhase.Moved : TouchPhase.Stationary
                }).ToArray();
            }
        }

        // Stand-in setters: a pressed key is down during the next frame.
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetTouch(int fingerId, Vector2 pos)
        {
            var f = fingers.Find(t => t.id == fingerId);
            if (f == null) fingers.Add(f = new TouchState { id = fingerId, prev = pos });
            f.pos = pos;
        }
        public static void EndTouch(int fingerId) { var f = fingers.Find(t => t.id == fingerId); if (f != null) f.ended = true; }

        internal static void EndFrame()
        {
            down.Clear();
            fingers.RemoveAll(f => f.ended);
            foreach (var f in fingers) { f.isNew = false; f.prev = f.pos; }
        }
        internal static void Reset() { down.Clear(); axes.Clear(); fingers.Clear(); mousePosition = Vector3.zero; }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        Escape = 27, L = 108
    }
}

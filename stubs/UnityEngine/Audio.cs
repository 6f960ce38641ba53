// Plain stand-in for the Unity engine: audio sources, clips and the listener (state only, no sound).
namespace UnityEngine
{
    // A clip is only a name and a length in seconds (both settable here).
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // Playing lasts the clip's length in real time, or until stopped when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, playOnAwake = true;
        bool playing;
        float started;

        static float Now { get { return Time.realtimeSinceStartup; } }

        public bool isPlaying { get { return playing && clip != null && (loop || Now - started < clip.length); } }

        // Needs a clip and an enabled source on an active object.
        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            started = Now; playing = true;
        }
        public void Stop() { playing = false; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }
    }
}

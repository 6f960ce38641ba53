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

    // Playing lasts the clip's length (scaled by pitch) in real time, or until stopped when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        bool playing;
        float started, pausedAt = -1f;

        static float Now { get { return Time.realtimeSinceStartup; } }
        float Length(AudioClip c) { return c.length / Mathf.Max(Mathf.Abs(pitch), 1e-3f); }

        public bool isPlaying { get { return playing && clip != null && (loop || Now - started < Length(clip)); } }

        // Needs a clip and an enabled source on an active object; resumes after Pause.
        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            started = pausedAt >= 0f ? Now - pausedAt : Now;
            pausedAt = -1f; playing = true;
        }
        public void Stop() { playing = false; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = Now - started; playing = false; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }
    }
}

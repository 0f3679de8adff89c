// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, AudioListener, AudioRolloffMode): records playback state on the game clock; makes no sound.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; internal set; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        float vol = 1f, started;
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        // Seconds since Play (game time); a clip that is not looping ends after its length.
        public float time => playing ? Time.time - started : 0f;
        public bool isPlaying => playing && clip != null && (loop || time < clip.length);
        public void Play() { playing = true; started = Time.time; }
        public void Stop() => playing = false;
    }
}

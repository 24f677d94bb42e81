// Engine stand-in: AudioSource keeps its clip and settings and whether it plays (Play until Stop or Pause); no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}

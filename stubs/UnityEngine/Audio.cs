// Stand-in for the Unity engine: audio sources, clips and mixer groups (state only, no sound).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; set by the host. 0 = unknown: a non-looping play then lasts until Stop.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        float vol = 1f;
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        // Test-readable: how many times Play started this source.
        public int playCount;
        bool playing;
        float startedAt;

        // Like Unity: nothing plays without a clip or on a disabled source / inactive object.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            startedAt = Time.time;
            playCount++;
        }
        public void Stop() => playing = false;
        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0 || Time.time - startedAt < clip.length);
    }
}

// Stand-in for the Unity engine's audio, with no sound device: a clip is a name and a length, and
// a source keeps what it plays so that the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    //------------------------------------------------------------------------------

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    //------------------------------------------------------------------------------

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;

        // For the host: the clips played with PlayOneShot, oldest first.
        public readonly List<AudioClip> shotsPlayed = new List<AudioClip>();

        // Plays until the clip's length has passed in real time, or for ever when it loops.
        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.realtimeSinceStartup - startedAt < clip.length); }
        }

        //------------------------------------------------------------------------------

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            shotsPlayed.Add(clip);
        }
    }
}

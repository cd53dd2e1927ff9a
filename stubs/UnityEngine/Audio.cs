// Stand-in for the Unity engine's audio: no sound. AudioSource records each clip it plays (`played`) and is
// playing until Stop, or until the clip's length has passed if it doesn't loop. AudioClip is a named placeholder
// with a length. The low- and high-pass filters keep their cutoff and enabled state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// Placeholder length in seconds.
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float volume_ = 1f;
        bool playing;
        float playTime;

        /// Every clip played, in order.
        public List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;

        public float volume
        {
            get { return volume_; }
            set { volume_ = Mathf.Clamp01(value); }
        }

        public bool isPlaying { get { return playing && isActiveAndEnabled; } }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            playTime = 0f;
            played.Add(clip);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null)
            {
                played.Add(oneShot);
            }
        }

        public void Stop()
        {
            playing = false;
        }

        internal override void EngineUpdate()
        {
            if (playing && !loop)
            {
                playTime += Time.deltaTime * Mathf.Abs(pitch);
                if (clip == null || playTime >= clip.length)
                {
                    playing = false;
                }
            }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AudioHighPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}

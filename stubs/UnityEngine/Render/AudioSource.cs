// Stand-in for UnityEngine.AudioSource: keeps the values set on it and remembers the clips played;
// a clip plays for its length in unscaled simulated time; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        bool m_Loop;

        [NonSerialized] bool playing;
        [NonSerialized] float playEnd;
        [NonSerialized] bool oneShotPlaying;
        [NonSerialized] float oneShotEnd;

        // Host side: every clip started by Play or PlayOneShot, in order.
        [NonSerialized] public readonly List<AudioClip> playedClips = new List<AudioClip>();

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        // True while the clip or a one-shot has time left (the clip for ever when looping).
        public bool isPlaying => playing && (m_Loop || Time.unscaledTime < playEnd) || oneShotPlaying && Time.unscaledTime < oneShotEnd;

        public void Play()
        {
            // Without a clip, or on a disabled source, nothing plays (as in Unity).
            if (m_Clip == null || !CanPlay()) return;
            playing = true;
            playEnd = Time.unscaledTime + m_Clip.length;
            playedClips.Add(m_Clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !CanPlay()) return;
            float end = Time.unscaledTime + clip.length;
            oneShotEnd = oneShotPlaying ? Mathf.Max(oneShotEnd, end) : end;
            oneShotPlaying = true;
            playedClips.Add(clip);
        }

        // Stops the clip and the one-shots.
        public void Stop()
        {
            playing = false;
            oneShotPlaying = false;
        }

        bool CanPlay() => enabled && gameObject != null && gameObject.activeInHierarchy;

        private void OnDisable()
        {
            Stop();
        }
    }
}

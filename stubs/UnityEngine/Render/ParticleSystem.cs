// Stand-in for UnityEngine.ParticleSystem: plays from Play until Stop; nothing is drawn.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        public void Play() => playing = true;

        public void Stop() => playing = false;
    }
}

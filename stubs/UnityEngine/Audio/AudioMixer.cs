// Stand-in for UnityEngine.Audio.AudioMixer: keeps the exposed floats set on it; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        // False for a name never set.
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}

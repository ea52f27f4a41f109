// Stand-in for UnityEngine.AudioClip: a blank sound asset with a length; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; placeholders last one second.
        public float length { get; } = 1f;

        public AudioClip()
        {
        }
    }
}

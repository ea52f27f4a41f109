// Stand-in for UnityEngine.AudioClip: a blank sound asset with a length; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Seconds; the host may set it (placeholders last one second).
        public float length { get; set; } = 1f;

        public AudioClip()
        {
        }
    }
}

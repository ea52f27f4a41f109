// Stand-in for UnityEngine.ReflectionProbe: keeps its intensity; nothing is drawn.
namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        float m_Intensity = 1f;

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }
    }
}

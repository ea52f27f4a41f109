// Stand-in for UnityEngine.Rendering.Volume: holds a profile; nothing is drawn.
namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        VolumeProfile m_Profile;

        // An empty profile is made on first use if none was set.
        public VolumeProfile profile
        {
            get
            {
                if (m_Profile == null) m_Profile = ScriptableObject.CreateInstance<VolumeProfile>();
                return m_Profile;
            }
            set => m_Profile = value;
        }
    }
}

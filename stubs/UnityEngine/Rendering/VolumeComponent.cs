// Stand-in for UnityEngine.Rendering.VolumeComponent: a post-processing override held by a profile.
namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
    }
}

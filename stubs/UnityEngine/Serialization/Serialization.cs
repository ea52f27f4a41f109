// Stand-in for the UnityEngine.Serialization namespace: three scripts name it in a using but use
// nothing from it, so it only holds this empty marker.
namespace UnityEngine.Serialization
{
    internal static class SerializationNamespace
    {
    }
}

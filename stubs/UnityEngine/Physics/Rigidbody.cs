// Stand-in for UnityEngine.Rigidbody: marks the body a collider belongs to (attachedRigidbody);
// nothing is simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}

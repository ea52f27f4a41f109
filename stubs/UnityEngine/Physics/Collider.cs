// Stand-in for UnityEngine.Collider: a Component with enabled and isTrigger; the physics stand-in
// sees each collider as its world axis-aligned bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        // A plain Collider has no shape: zero size at the object's position.
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Only colliders with a shape take part in rays, overlaps and triggers.
        internal virtual bool hasShape => false;

        // Where a ray (origin, direction) enters this collider, and the face's normal.
        internal virtual bool RayEnter(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
            => Physics.Enter(bounds, origin, direction, out distance, out normal);
    }
}

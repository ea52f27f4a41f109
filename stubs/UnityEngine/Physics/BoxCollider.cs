// Stand-in for UnityEngine.BoxCollider: a box (center, size) in local space; its world bounds
// enclose the box turned, scaled and moved by the transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 e = m_Size * 0.5f;
                var b = new Bounds(transform.TransformPoint(m_Center - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    b.Encapsulate(transform.TransformPoint(m_Center + corner));
                }
                return b;
            }
        }

        internal override bool hasShape => true;

        // Rays meet the box as it is turned, in its own space.
        internal override bool RayEnter(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
            bool hit = Physics.Enter(new Bounds(m_Center, m_Size), o, d, out distance, out normal);
            normal = transform.TransformDirection(normal).normalized;
            return hit;
        }
    }
}

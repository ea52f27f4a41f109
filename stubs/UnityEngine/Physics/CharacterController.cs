// Stand-in for UnityEngine.CharacterController and CollisionFlags: an upright capsule seen as its
// bounds; Move moves the transform, lands on the top of a solid collider below and sets
// isGrounded. Sideways motion is not blocked.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Below = 4,
    }

    public class CharacterController : Collider
    {
        float m_Height = 2f;
        float m_Radius = 0.5f;
        Vector3 m_Center = Vector3.zero;
        [NonSerialized] bool m_IsGrounded;

        // How far below the top of a surface the bottom may already be and still land on it.
        const float Skin = 0.01f;

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        // True when the last Move ended on something below.
        public bool isGrounded => m_IsGrounded;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                float h = Mathf.Max(m_Height * Mathf.Abs(s.y), 2f * r);
                return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * r, h, 2f * r));
            }
        }

        internal override bool hasShape => true;

        public CollisionFlags Move(Vector3 motion)
        {
            m_IsGrounded = false;
            if (!enabled) return CollisionFlags.None;
            Transform t = transform;
            t.position += new Vector3(motion.x, 0f, motion.z);
            if (motion.y < 0f)
            {
                // The highest solid top between the bottom now and the bottom after the move.
                Bounds b = bounds;
                float bottom = b.min.y;
                float best = float.NegativeInfinity;
                foreach (var c in Physics.Colliders())
                {
                    if (c.isTrigger || c.transform.IsChildOf(t)) continue;
                    Bounds cb = c.bounds;
                    if (cb.max.x <= b.min.x || cb.min.x >= b.max.x || cb.max.z <= b.min.z || cb.min.z >= b.max.z) continue;
                    float top = cb.max.y;
                    if (top <= bottom + Skin && top >= bottom + motion.y && top > best) best = top;
                }
                if (best > float.NegativeInfinity)
                {
                    t.position += new Vector3(0f, best - bottom, 0f);
                    m_IsGrounded = true;
                    return CollisionFlags.Below;
                }
            }
            t.position += new Vector3(0f, motion.y, 0f);
            return CollisionFlags.None;
        }
    }
}

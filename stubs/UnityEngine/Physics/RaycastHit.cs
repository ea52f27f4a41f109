// Stand-in for UnityEngine.RaycastHit: what Physics.Raycast found.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider => m_Collider;

        public Vector3 point => m_Point;

        // The normal of the bounds' face the ray entered.
        public Vector3 normal => m_Normal;

        public float distance => m_Distance;
    }
}

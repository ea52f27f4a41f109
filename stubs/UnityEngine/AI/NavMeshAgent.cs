// Stand-in for UnityEngine.AI.NavMeshAgent: there is no NavMesh; the agent walks its object in a
// straight line to the destination at its speed and stops within stoppingDistance.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        float m_Speed = 3.5f;
        float m_StoppingDistance;
        [NonSerialized] bool m_IsStopped;
        [NonSerialized] bool m_HasDestination;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] Vector3 m_Velocity;

        public float stoppingDistance
        {
            get => m_StoppingDistance;
            set => m_StoppingDistance = value;
        }

        public bool isStopped
        {
            get => m_IsStopped;
            set => m_IsStopped = value;
        }

        // Paths are straight lines, ready at once.
        public bool pathPending => false;

        // Straight-line distance to the destination; 0 before any destination.
        public float remainingDistance => m_HasDestination ? Vector3.Distance(transform.position, m_Destination) : 0f;

        // Direction times speed while walking; zero when stopped or arrived.
        public Vector3 velocity => m_Velocity;

        public Vector3 desiredVelocity => m_Velocity;

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasDestination = true;
            return true;
        }

        private void Update()
        {
            m_Velocity = Vector3.zero;
            if (m_IsStopped || !m_HasDestination) return;
            Vector3 to = m_Destination - transform.position;
            float dist = to.magnitude;
            if (dist <= m_StoppingDistance || dist < 1e-4f) return;
            Vector3 dir = to / dist;
            transform.position += dir * Mathf.Min(m_Speed * Time.deltaTime, dist);
            m_Velocity = dir * m_Speed;
        }
    }
}

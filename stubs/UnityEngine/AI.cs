// Stand-in for Unity's navigation (UnityEngine.AI): a NavMeshAgent walks in a straight line to its destination.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        private bool m_IsStopped;
        private Vector3 m_Destination;

        public bool isStopped { set => m_IsStopped = value; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// Never pending here; Unity's agent reports true while a path is still being computed.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }
        public Vector3 steeringTarget => hasPath ? m_Destination : transform.position;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Destination = target;
            hasPath = true;
            return true;
        }

        private void OnDisable() { hasPath = false; velocity = Vector3.zero; }

        private void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || m_IsStopped || remainingDistance <= stoppingDistance) return;
            var toTarget = m_Destination - transform.position;
            float step = Mathf.Min(speed * Time.deltaTime, toTarget.magnitude);
            velocity = toTarget.normalized * speed;
            transform.position += toTarget.normalized * step;
            var flat = new Vector3(toTarget.x, 0f, toTarget.z);
            if (updateRotation && flat != Vector3.zero) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}

namespace UnityEngine.Animations
{
    // Unity's animation constraints: nothing here is called, the namespace is imported.
    internal sealed class PositionConstraint { }
}

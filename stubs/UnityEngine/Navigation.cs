// Stand-in for Unity 5's NavMeshAgent (UnityEngine.NavMeshAgent, the old namespace). There is no
// nav mesh: the path is the straight line from the agent's transform to its destination. The
// agent reports the remaining distance and the velocity it wants (toward the destination at
// speed, zero within stoppingDistance); it does not move its transform itself, the game's
// character controller moves along desiredVelocity.
namespace UnityEngine
{
    public sealed class NavMeshAgent : Behaviour
    {
        private bool hasDestination;
        private Vector3 destinationPoint;

        public float speed { get; set; } = 3.5f;

        public float stoppingDistance { get; set; }

        public bool updatePosition { get; set; } = true;

        public bool updateRotation { get; set; } = true;

        // straight-line distance to the destination; 0 with no destination
        public float remainingDistance
        {
            get { return hasDestination ? Vector3.Distance(transform.position, destinationPoint) : 0f; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasDestination || !isActiveAndEnabled)
                {
                    return Vector3.zero;
                }
                Vector3 toTarget = destinationPoint - transform.position;
                if (toTarget.magnitude <= stoppingDistance || toTarget.magnitude == 0f)
                {
                    return Vector3.zero;
                }
                return toTarget.normalized * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destinationPoint = target;
            hasDestination = true;
            return true;
        }
    }
}

// Engine stand-in: a NavMeshAgent that steps straight toward its destination, put on the navmesh, at its speed each frame; no navmesh is computed (it lies on the tops of the colliders that don't move).
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>A navmesh lies on the ground: the nearest top of a solid collider on the vertical through the point, within maxDistance of it.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            foreach (var ground in Physics.RaycastAll(sourcePosition + Vector3.up * maxDistance, Vector3.down, 2f * maxDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                if (ground.collider is CharacterController || ground.collider.GetComponent<NavMeshAgent>()) continue;   // bodies that move are not baked in
                float distance = Mathf.Abs(ground.point.y - sourcePosition.y);
                if (distance <= maxDistance && (!hit.hit || distance < hit.distance))
                    hit = new NavMeshHit { position = ground.point, normal = ground.normal, distance = distance, mask = areaMask, hit = true };
            }
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance;
        public bool updateRotation = true;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 destination { get; private set; }
        public Vector3 velocity { get; private set; }
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;
        public Vector3 desiredVelocity => hasPath && remainingDistance > stoppingDistance ? (destination - transform.position).normalized * speed : Vector3.zero;
        public NavMeshPath path => new NavMeshPath { corners = hasPath ? new[] { transform.position, destination } : new Vector3[0] };

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            destination = NavMesh.SamplePosition(target, out NavMeshHit onMesh, 2f, NavMesh.AllAreas) ? onMesh.position : target;   // the navmesh's point within an agent's height
            hasPath = true;
            return true;
        }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public void Move(Vector3 offset) => transform.position += offset;

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasPath || isStopped) return;
            Vector3 to = destination - transform.position;
            float dist = to.magnitude, step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
            if (dist < 1e-4f || dist <= stoppingDistance + 1e-4f) { hasPath = false; return; }   // arrived: no path left
            if (step <= 0f) return;
            transform.position += to / dist * step;
            velocity = Time.deltaTime > 0f ? to / dist * step / Time.deltaTime : Vector3.zero;
            Vector3 flat = new Vector3(to.x, 0f, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
        }
    }
}

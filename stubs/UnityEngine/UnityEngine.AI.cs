// Plain stand-in for Unity's navigation (UnityEngine.AI): agents walk straight toward their destination on the ground.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, acceleration = 8;
        public Vector3 velocity;
        bool hasPath;
        Vector3 target;

        public Vector3 destination => hasPath ? target : transform.position;
        public float remainingDistance => hasPath ? Flat(target - transform.position).magnitude : 0;

        public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; return true; }
        public bool SetDestination(Vector3 point) { target = point; hasPath = true; return true; }
        public void ResetPath() => hasPath = false;
        public void Move(Vector3 offset) => Place(transform.position + Flat(offset));

        internal override void Tick()
        {
            if (!enabled || !hasPath) return;
            // The agent moves at full speed at once. Unlike Unity, it never uses acceleration.
            Vector3 step = Vector3.MoveTowards(Flat(transform.position), Flat(target), speed * Time.deltaTime);
            Place(new Vector3(step.x, transform.position.y, step.z));
            if (remainingDistance < 0.01f) hasPath = false;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
        void Place(Vector3 p) { p.y = Runtime.GroundY(p); transform.position = p; }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // This always succeeds at the given point, whereas Unity returns false when no NavMesh
            // lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}

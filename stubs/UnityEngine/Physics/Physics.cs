// Stand-in for UnityEngine.Physics: gravity, Raycast against the boxes as turned and OverlapSphere
// against the colliders' world bounds, and trigger messages (OnTriggerEnter/Stay/Exit) sent once a frame. No bodies move.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but 2 (Ignore Raycast).
        const int DefaultRaycastLayers = ~(1 << 2);
        static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        // Trigger pairs overlapping last frame, by instance ids (lower first).
        static Dictionary<(int, int), (Collider a, Collider b)> overlapping = new Dictionary<(int, int), (Collider, Collider)>();

        static Physics()
        {
            Engine.ResetHooks += () =>
            {
                overlapping = new Dictionary<(int, int), (Collider, Collider)>();
                gravity = DefaultGravity;
            };
        }

        public static Vector3 gravity { get; set; } = DefaultGravity;

        // Enabled colliders with a shape on active scene objects.
        internal static List<Collider> Colliders()
            => Object.FindObjectsByType<Collider>(FindObjectsSortMode.None).Where(c => c.enabled && c.hasShape).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
            => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest collider on the mask within maxDistance; triggers count, and a collider the
        // ray starts inside does not.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if (ray.direction.sqrMagnitude < 0.5f) return false;
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.RayEnter(ray.origin, ray.direction, out float d, out Vector3 n)) continue;
                if (d > maxDistance || (found && d >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit(c, ray.GetPoint(d), n, d);
                found = true;
            }
            return found;
        }

        // Colliders whose bounds come within radius of the position, on any layer.
        public static Collider[] OverlapSphere(Vector3 position, float radius)
            => Colliders().Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        // Where the ray enters the box and the face's normal; false when it misses or starts inside.
        internal static bool Enter(Bounds b, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = Get(origin, i), d = Get(direction, i), lo = Get(b.min, i), hi = Get(b.max, i);
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    sign = d > 0f ? -1f : 1f;
                }
                tMax = Mathf.Min(tMax, t2);
            }
            if (axis < 0 || tMin < 0f || tMin > tMax) return false;
            distance = tMin;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }

        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Called by the engine once a frame before Update: for each pair of colliders with a trigger
        // among them whose bounds overlap, OnTriggerEnter the first frame, OnTriggerStay later, and
        // OnTriggerExit once they part or one is disabled, deactivated or destroyed.
        internal static void SimulateFrame()
        {
            var live = Colliders().Select(c => (c, b: c.bounds)).ToList();
            var now = new Dictionary<(int, int), (Collider a, Collider b)>();
            foreach (var (t, tb) in live)
            {
                if (!t.isTrigger) continue;
                foreach (var (c, cb) in live)
                {
                    if (ReferenceEquals(c, t)) continue;
                    // A pair of triggers is taken once, from the one with the lower id.
                    if (c.isTrigger && c.GetInstanceID() < t.GetInstanceID()) continue;
                    if (ReferenceEquals(c.gameObject, t.gameObject) || !tb.Intersects(cb)) continue;
                    Rigidbody tr = t.attachedRigidbody;
                    if (tr != null && ReferenceEquals(tr, c.attachedRigidbody)) continue;
                    bool tFirst = t.GetInstanceID() < c.GetInstanceID();
                    now[tFirst ? (t.GetInstanceID(), c.GetInstanceID()) : (c.GetInstanceID(), t.GetInstanceID())] = tFirst ? (t, c) : (c, t);
                }
            }

            var before = overlapping;
            overlapping = now;
            foreach (var pair in before)
            {
                if (now.ContainsKey(pair.Key)) continue;
                Deliver(pair.Value.a, "OnTriggerExit", pair.Value.b);
                Deliver(pair.Value.b, "OnTriggerExit", pair.Value.a);
            }
            foreach (var pair in now)
            {
                string message = before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                Deliver(pair.Value.a, message, pair.Value.b);
                Deliver(pair.Value.b, message, pair.Value.a);
            }
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void Deliver(Collider self, string message, Collider other)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, other);
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
            {
                rb.gameObject.SendMessage(message, other);
            }
        }
    }
}

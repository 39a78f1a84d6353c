// Stand-in for Unity's physics queries and contacts (Physics, RaycastHit, LayerMask,
// QueryTriggerInteraction). Gravity as in Unity (see Rigidbody); the one collision response is
// PushOut. Queries test the enabled colliders of active objects by their world bounds
// (Collider.bounds) and layer masks. Each fixed
// step (Simulate, after FixedUpdate) moves the rigidbodies (and has particle systems collide, see
// ParticleSystem.Collide), then gives every overlapping pair of
// colliders where one has a Rigidbody OnTriggerEnter/Stay/Exit (either is a trigger) or, when one
// of the bodies is not kinematic, OnCollisionEnter/Stay/Exit, as Unity sends them: to the
// MonoBehaviours, disabled ones too, on the collider's object and on its Rigidbody's object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int AllLayers = -1;

        // What a query without a layer mask tests: every layer but "Ignore Raycast".
        private const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private const float DefaultContactOffset = 0.01f;

        private static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);

        // The acceleration of every non-kinematic body that uses gravity (Rigidbody.Step).
        public static Vector3 gravity { get; set; } = defaultGravity;

        // The pairs of colliders in contact after the last step, in the order they began.
        private static List<Contact> contacts = new List<Contact>();

        private sealed class Contact
        {
            public Collider a;
            public Collider b;
            public Rigidbody bodyA;
            public Rigidbody bodyB;
            public bool trigger;

            public long Key { get { return PairKey(a, b); } }
        }

        static Physics()
        {
            Engine.onReset += ResetState;
        }

        private static void ResetState()
        {
            contacts = new List<Contact>();
            gravity = defaultGravity;
        }

        private static long PairKey(Collider a, Collider b)
        {
            long i = a.GetInstanceID(), j = b.GetInstanceID();
            return i < j ? (i << 32) | (uint)j : (j << 32) | (uint)i;
        }

        // The enabled colliders of active objects.
        internal static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is Collider collider && collider.IsLive)
                    {
                        live.Add(collider);
                    }
                }
            }
            return live;
        }

        private static bool Passes(Collider c, int layerMask, bool hitTriggers)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger);
        }

        private static bool HitsTriggers(QueryTriggerInteraction q) { return q != QueryTriggerInteraction.Ignore; }

        // ---- Raycasts and sweeps ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Cast(origin, Vector3.zero, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, true);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, DefaultRaycastLayers, true);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, Vector3.zero, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, true);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, Vector3.zero, ray.direction, out hitInfo, maxDistance, layerMask, true);
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return CastAll(ray.origin, Vector3.zero, ray.direction, float.PositiveInfinity, DefaultRaycastLayers, true).ToArray();
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance)
        {
            // The sphere is swept here as a cube whose half extents equal the radius, so it can
            // hit colliders near the cube's corners that Unity's round sphere would pass by.
            return Cast(ray.origin, new Vector3(radius, radius, radius), ray.direction, out RaycastHit _, maxDistance, DefaultRaycastLayers, true);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 half = new Vector3(radius, radius, radius);
            return Cast(ray.origin, half, ray.direction, out RaycastHit _, maxDistance, layerMask, HitsTriggers(queryTriggerInteraction));
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo)
        {
            return BoxCast(center, halfExtents, direction, out hitInfo, Quaternion.identity, float.PositiveInfinity);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance)
        {
            // A turned box is swept as the axis-aligned box around it (RotatedExtents). Unless it
            // is turned only by right angles, that box is larger than the turned box Unity sweeps,
            // so it can hit more.
            return Cast(center, RotatedExtents(halfExtents, orientation), direction, out hitInfo, maxDistance, DefaultRaycastLayers, true);
        }

        // The nearest hit of a box (half extents; zero for a ray) moved along the direction.
        private static bool Cast(Vector3 origin, Vector3 half, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, bool hitTriggers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in CastAll(origin, half, direction, maxDistance, layerMask, hitTriggers))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 half, Vector3 direction, float maxDistance, int layerMask, bool hitTriggers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1E-12f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach (Collider c in LiveColliders())
            {
                if (Passes(c, layerMask, hitTriggers) && Sweep(origin, half, dir, maxDistance, c, out RaycastHit hit))
                {
                    hits.Add(hit);
                }
            }
            return hits;
        }

        // Moves a box (half extents) from the origin along the unit direction and finds where it
        // first touches the collider's bounds. As in Unity, a collider it starts inside is not hit.
        internal static bool Sweep(Vector3 origin, Vector3 half, Vector3 dir, float maxDistance, Collider target, out RaycastHit hit)
        {
            hit = new RaycastHit();
            // Each collider is tested as its world bounds, an axis-aligned box, not by its true
            // shape as in Unity. A sphere or turned box collider can therefore be hit earlier than
            // in Unity, and the normal set below is always a face normal of that box.
            Bounds b = target.WorldBounds();
            Vector3 lo = b.min - Abs(half), hi = b.max + Abs(half);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis];
                if (Math.Abs(d) < 1E-9f)
                {
                    if (o < lo[axis] || o > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o) / d, t2 = (hi[axis] - o) / d;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = axis;
                }
                exit = Math.Min(exit, t2);
            }
            if (enterAxis < 0 || enter > exit || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[enterAxis] = dir[enterAxis] > 0f ? -1f : 1f;
            hit = new RaycastHit(target, ClosestPoint(b, origin + dir * enter), normal, enter);
            return true;
        }

        // ---- Overlaps ----

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return Overlap(center, halfExtents, Quaternion.identity, AllLayers, true);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            return Overlap(center, halfExtents, orientation, AllLayers, true);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Overlap(center, halfExtents, orientation, layerMask, HitsTriggers(queryTriggerInteraction));
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents)
        {
            return Overlap(center, halfExtents, Quaternion.identity, DefaultRaycastLayers, true).Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static bool CheckSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, DefaultRaycastLayers).Length > 0;
        }

        private static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                // As in the casts, the distance is measured to the collider's bounds, not its
                // shape. This can find colliders that Unity would leave out, such as a sphere
                // collider whose bounds corner lies within the radius.
                if (Passes(c, layerMask, true) && (ClosestPoint(c.WorldBounds(), position) - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static Collider[] Overlap(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, bool hitTriggers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                // The box is tested against each collider's bounds, not its shape, so this can
                // find colliders that Unity's OverlapBox would not.
                if (Passes(c, layerMask, hitTriggers) && BoxOverlaps(center, Abs(halfExtents), orientation, c.WorldBounds()))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // Whether a turned box touches an axis-aligned one (separating axis test).
        private static bool BoxOverlaps(Vector3 center, Vector3 half, Quaternion orientation, Bounds b)
        {
            Vector3[] boxAxes = { orientation * Vector3.right, orientation * Vector3.up, orientation * Vector3.forward };
            Vector3[] worldAxes = { Vector3.right, Vector3.up, Vector3.forward };
            List<Vector3> axes = new List<Vector3>(boxAxes);
            axes.AddRange(worldAxes);
            foreach (Vector3 u in boxAxes)
            {
                foreach (Vector3 w in worldAxes)
                {
                    Vector3 cross = Vector3.Cross(u, w);
                    if (cross.sqrMagnitude > 1E-8f)
                    {
                        axes.Add(cross);
                    }
                }
            }
            Vector3 offset = b.center - center;
            foreach (Vector3 l in axes)
            {
                float reachBox = Math.Abs(Vector3.Dot(boxAxes[0], l)) * half.x + Math.Abs(Vector3.Dot(boxAxes[1], l)) * half.y
                    + Math.Abs(Vector3.Dot(boxAxes[2], l)) * half.z;
                float reachBounds = Math.Abs(l.x) * b.extents.x + Math.Abs(l.y) * b.extents.y + Math.Abs(l.z) * b.extents.z;
                if (Math.Abs(Vector3.Dot(offset, l)) > reachBox + reachBounds + 1E-6f)
                {
                    return false;
                }
            }
            return true;
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        // The half extents of the axis-aligned box around a turned box.
        private static Vector3 RotatedExtents(Vector3 half, Quaternion orientation)
        {
            Vector3 x = orientation * new Vector3(half.x, 0f, 0f), y = orientation * new Vector3(0f, half.y, 0f), z = orientation * new Vector3(0f, 0f, half.z);
            return Abs(x) + Abs(y) + Abs(z);
        }

        private static Vector3 ClosestPoint(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        // ---- The fixed step ----

        // The one collision response: a moving (non-kinematic) body does not sink into a solid
        // collider that no moving body holds. It is pushed back out along the axis of least
        // overlap of their bounds, and its velocity into that collider is dropped.
        private static void PushOut(List<Collider> live)
        {
            foreach (Collider mover in live)
            {
                Rigidbody body = mover.attachedRigidbody;
                if (mover.isTrigger || body == null || body.isKinematic)
                {
                    continue;
                }
                foreach (Collider solid in live)
                {
                    Rigidbody other = solid.attachedRigidbody;
                    // A solid held by a non-kinematic body is skipped. Unlike in Unity, two moving
                    // bodies are therefore not kept apart and pass through each other.
                    if (solid.isTrigger || (other != null && !other.isKinematic))
                    {
                        continue;
                    }
                    Bounds a = mover.WorldBounds(), b = solid.WorldBounds();
                    if (!a.Intersects(b))
                    {
                        continue;
                    }
                    int axis = 0;
                    float push = 0f;
                    for (int i = 0; i < 3; i++)
                    {
                        float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                        float shortest = up < down ? up : -down;
                        if (i == 0 || Math.Abs(shortest) < Math.Abs(push))
                        {
                            axis = i;
                            push = shortest;
                        }
                    }
                    Vector3 offset = Vector3.zero;
                    offset[axis] = push;
                    body.transform.position += offset;
                    Vector3 v = body.velocity;
                    if (v[axis] * push < 0f)
                    {
                        v[axis] = 0f;
                        body.velocity = v;
                    }
                }
            }
        }

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Rigidbody body && !body.isDestroyed && go.activeInHierarchy)
                    {
                        body.Step(dt);
                    }
                    else if (c is ParticleSystem particles && !particles.isDestroyed && go.activeInHierarchy)
                    {
                        particles.Collide();
                    }
                }
            }

            List<Collider> live = LiveColliders();
            PushOut(live);
            Rigidbody[] bodies = new Rigidbody[live.Count];
            Bounds[] extents = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                bodies[i] = live[i].attachedRigidbody;
                extents[i] = live[i].WorldBounds();
            }
            List<Contact> current = new List<Contact>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Rigidbody bodyA = bodies[i], bodyB = bodies[j];
                    if ((bodyA == null && bodyB == null) || (bodyA != null && ReferenceEquals(bodyA, bodyB)))
                    {
                        continue;
                    }
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    bool dynamic = (bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic);
                    // Solids touch within Unity's default contact offset (0.01), so a body pushed
                    // out against a solid stays in contact with it.
                    Bounds near = trigger ? extents[i] : new Bounds(extents[i].center, extents[i].size + 2f * DefaultContactOffset * Vector3.one);
                    if ((trigger || dynamic) && near.Intersects(extents[j]))
                    {
                        current.Add(new Contact { a = live[i], b = live[j], bodyA = bodyA, bodyB = bodyB, trigger = trigger });
                    }
                }
            }

            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            foreach (Contact contact in current)
            {
                now[contact.Key] = contact;
            }
            Dictionary<long, Contact> before = new Dictionary<long, Contact>();
            foreach (Contact contact in contacts)
            {
                before[contact.Key] = contact;
            }
            List<Contact> previous = contacts;
            contacts = current;

            foreach (Contact contact in previous)
            {
                if (!now.TryGetValue(contact.Key, out Contact still) || still.trigger != contact.trigger)
                {
                    Notify(contact, "Exit");
                }
            }
            foreach (Contact contact in current)
            {
                bool began = !before.TryGetValue(contact.Key, out Contact earlier) || earlier.trigger != contact.trigger;
                Notify(contact, began ? "Enter" : "Stay");
            }
        }

        private static void Notify(Contact contact, string phase)
        {
            if (contact.trigger)
            {
                Send(contact.a, contact.bodyA, "OnTrigger" + phase, contact.b);
                Send(contact.b, contact.bodyB, "OnTrigger" + phase, contact.a);
            }
            else
            {
                Vector3 velocityA = VelocityOf(contact.bodyA), velocityB = VelocityOf(contact.bodyB);
                Send(contact.a, contact.bodyA, "OnCollision" + phase, new Collision(contact.b, Alive(contact.bodyB), velocityA - velocityB));
                Send(contact.b, contact.bodyB, "OnCollision" + phase, new Collision(contact.a, Alive(contact.bodyA), velocityB - velocityA));
            }
        }

        private static Rigidbody Alive(Rigidbody body) { return body != null ? body : null; }

        private static Vector3 VelocityOf(Rigidbody body)
        {
            if (body == null)
            {
                return Vector3.zero;
            }
            return body.stepVelocity;
        }

        // To the MonoBehaviours of the collider's object and of its Rigidbody's object if another.
        private static void Send(Collider self, Rigidbody body, string message, object argument)
        {
            GameObject go = self.gameObject;
            SendTo(go, message, argument);
            if (body != null && !ReferenceEquals(body.gameObject, go))
            {
                SendTo(body.gameObject, message, argument);
            }
        }

        private static void SendTo(GameObject go, string message, object argument)
        {
            if (ReferenceEquals(go, null))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.isDestroyed && !go.isDestroyed && go.activeInHierarchy)
                {
                    Engine.SendMessage(mb, message, argument);
                }
            }
        }
    }

    /// <summary>
    /// Only Ignore is defined, while Unity also has UseGlobal (0) and Collide (2). Any value other
    /// than Ignore hits triggers here. For UseGlobal this matches Unity's default, where queries
    /// hit triggers.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        Ignore = 1
    }

    /// <summary>
    /// Unity's RaycastHit has more members than this one, such as transform, barycentricCoordinate,
    /// textureCoord and triangleIndex, which code built against this stub cannot use.
    /// </summary>
    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }

        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public Collider collider { get { return m_Collider; } }

        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    /// <summary>
    /// The layer names here are a fixed table, while Unity reads them from the project's settings.
    /// This LayerMask also lacks Unity's implicit conversions to and from int and its GetMask and
    /// LayerToName methods.
    /// </summary>
    public struct LayerMask
    {
        // The one table of layers: Unity's built-in ones that the game names, then the project's own.
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "SamuelCollision", 8 },
            { "RealWorld", 9 },
            { "RealWorldShadow", 10 },
            { "PaperWorldShadowRed", 11 }
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        // -1 for a name that is not a layer.
        public static int NameToLayer(string layerName)
        {
            return layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}

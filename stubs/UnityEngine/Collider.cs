// Stand-in for Unity's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider),
// PhysicMaterial and Collision: shapes that keep what is set and give their world bounds (an
// axis-aligned box through the transform's position, rotation and lossy scale), which the physics
// stand-in queries and overlaps.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public PhysicMaterial material { get; set; }

        // The nearest Rigidbody on this object or a parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        // Empty when the collider is disabled or its object inactive, as in Unity.
        public Bounds bounds { get { return IsLive ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero); } }

        internal bool IsLive
        {
            get { return enabled && !isDestroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The axis-aligned box around these world points, grown by a margin on every side.
        internal static Bounds Enclose(Vector3[] points, float margin)
        {
            Vector3 lo = points[0], hi = points[0];
            foreach (Vector3 p in points)
            {
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            Vector3 grow = new Vector3(margin, margin, margin);
            lo -= grow;
            hi += grow;
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 half = size * 0.5f;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                corners[i] = transform.TransformPoint(center + corner);
            }
            return Enclose(corners, 0f);
        }
    }

    public class SphereCollider : Collider
    {
        // src/ never sets the radius (Unity's default): a sphere is sized by its transform's scale.
        internal float radius = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            float worldRadius = Math.Abs(radius) * Math.Max(MaxAbs(scale.x, scale.y), Math.Abs(scale.z));
            return Enclose(new[] { transform.position }, worldRadius);
        }
    }

    public class CapsuleCollider : Collider
    {
        // The capsule's axis: 0 X, 1 Y (Unity's default), 2 Z.
        internal int direction = 1;

        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        internal override Bounds WorldBounds()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : (direction == 1 ? Vector3.up : Vector3.forward);
            float axisScale = Math.Abs(scale[direction]);
            float worldRadius = Math.Abs(radius) * MaxAbs(scale[(direction + 1) % 3], scale[(direction + 2) % 3]);
            float worldHalf = Math.Max(Math.Abs(height) * axisScale * 0.5f - worldRadius, 0f);
            Vector3 worldCenter = transform.TransformPoint(center);
            Vector3 worldAxis = transform.rotation * axis;
            return Enclose(new[] { worldCenter + worldAxis * worldHalf, worldCenter - worldAxis * worldHalf }, worldRadius);
        }
    }

    // Friction and bounce are not simulated: a material is only kept by the colliders using it.
    public class PhysicMaterial : Object
    {
    }

    // What OnCollisionEnter/Stay/Exit receive: the other side of the contact.
    public class Collision
    {
        private readonly Collider otherCollider;
        private readonly Rigidbody otherBody;
        private readonly Vector3 velocity;

        internal Collision(Collider otherCollider, Rigidbody otherBody, Vector3 relativeVelocity)
        {
            this.otherCollider = otherCollider;
            this.otherBody = otherBody;
            velocity = relativeVelocity;
        }

        public Collider collider { get { return otherCollider; } }

        public Rigidbody rigidbody { get { return otherBody; } }

        // As in Unity: the other Rigidbody's object when there is one, else the other collider's.
        public GameObject gameObject { get { return otherBody != null ? otherBody.gameObject : otherCollider.gameObject; } }

        public Transform transform { get { return gameObject.transform; } }

        public Vector3 relativeVelocity { get { return velocity; } }
    }
}

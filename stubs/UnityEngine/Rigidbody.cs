// Stand-in for UnityEngine.Rigidbody, ForceMode and RigidbodyConstraints. Each fixed step
// (Physics.Simulate) a non-kinematic body takes Physics.gravity (when useGravity, as in Unity) and
// the forces added since the last step into its velocity, loses some to drag, and moves and turns
// by its velocities, with its constraints holding the frozen axes; MovePosition/MoveRotation take
// effect at the next step. The inertia of a body is taken as its mass on every axis.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Offers only part of Unity's Rigidbody members (no centerOfMass, interpolation, sleeping
    /// state or collision detection mode), and its sweeps and centre of mass work from the bounding
    /// boxes of the colliders rather than from their shapes.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    /// <summary>
    /// Only some of Unity's members are declared here, with Unity's values; Step reads the other
    /// bits from the raw number as well (2, 4 and 8 freeze position X, Y and Z; 16, 32 and 64
    /// freeze rotation X, Y and Z).
    /// </summary>
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        // Unity's default limit on angular speed (radians per second).
        private const float maxAngularVelocity = 7f;

        // Added since the last step: per second (Force, Acceleration) and at once (Impulse, VelocityChange).
        private Vector3 pendingAcceleration;
        private Vector3 pendingVelocityChange;
        private Vector3 pendingAngularAcceleration;
        private Vector3 pendingAngularVelocityChange;
        private Vector3? pendingPosition;
        private Quaternion? pendingRotation;

        // How fast the body moved in the last step, before any push-out of a solid (for a
        // Collision's relativeVelocity).
        internal Vector3 stepVelocity;

        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }

        public bool isKinematic { get; set; }

        // Whether Physics.gravity accelerates the body (when not kinematic).
        public bool useGravity { get; set; } = true;

        private float bodyMass = 1f;

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = Math.Max(value, 1E-07f); }
        }

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public RigidbodyConstraints constraints { get; set; }

        /// <summary>
        /// Reads and writes the transform directly, so a set moves the object at once, whereas in
        /// Unity the transform follows a set of Rigidbody.position only after the next physics
        /// step.
        /// </summary>
        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // Bodies never sleep here.
        public void WakeUp()
        {
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAcceleration += force / mass;
                    break;
                case ForceMode.Acceleration:
                    pendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    pendingVelocityChange += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    pendingVelocityChange += force;
                    break;
            }
        }

        /// <summary>
        /// Takes no ForceMode and so always adds as ForceMode.Force, unlike Unity's overload, which
        /// has an optional mode.
        /// </summary>
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAngularAcceleration += torque / mass;
                    break;
                case ForceMode.Acceleration:
                    pendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    pendingAngularVelocityChange += torque / mass;
                    break;
                case ForceMode.VelocityChange:
                    pendingAngularVelocityChange += torque;
                    break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        // The force moves the body and, off its centre, turns it.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - CentreOfMass(), force), mode);
        }

        // Pushes the body away from the explosion, with a force falling to nothing at the radius
        // (measured to the nearest point of the body's colliders; a radius of 0 reaches everywhere).
        // The upwards modifier moves the explosion down for the direction of the push.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Bounds? extent = ColliderBounds();
            Vector3 nearest = extent.HasValue ? ClosestPoint(extent.Value, explosionPosition) : transform.position;
            float distance = Vector3.Distance(nearest, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float strength = explosionRadius > 0f ? explosionForce * (1f - distance / explosionRadius) : explosionForce;
            Vector3 direction = CentreOfMass() - (explosionPosition - Vector3.up * upwardsModifier);
            if (direction.sqrMagnitude < 1E-10f)
            {
                direction = Vector3.up;
            }
            AddForce(direction.normalized * strength, mode);
        }

        public void MovePosition(Vector3 position) { pendingPosition = position; }

        public void MoveRotation(Quaternion rot) { pendingRotation = rot; }

        // Casts the body's colliders along the direction and returns what they would meet.
        public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance)
        {
            // Each of the body's colliders is swept as its axis-aligned world bounding box, not
            // its real shape as in Unity, and maxDistance has no default here, where Unity's
            // defaults to infinity.
            List<Collider> own = AttachedColliders();
            List<RaycastHit> hits = new List<RaycastHit>();
            if (own.Count == 0 || direction.sqrMagnitude < 1E-12f)
            {
                return hits.ToArray();
            }
            Vector3 dir = direction.normalized;
            foreach (Collider other in Physics.LiveColliders())
            {
                if (ReferenceEquals(other.attachedRigidbody, this))
                {
                    continue;
                }
                RaycastHit? nearest = null;
                foreach (Collider mine in own)
                {
                    Bounds shape = mine.WorldBounds();
                    RaycastHit hit;
                    if (Physics.Sweep(shape.center, shape.extents, dir, maxDistance, other, out hit)
                        && (nearest == null || hit.distance < nearest.Value.distance))
                    {
                        nearest = hit;
                    }
                }
                if (nearest.HasValue)
                {
                    hits.Add(nearest.Value);
                }
            }
            return hits.ToArray();
        }

        internal List<Collider> AttachedColliders()
        {
            List<Collider> own = new List<Collider>();
            foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
            {
                if (c.IsLive && ReferenceEquals(c.attachedRigidbody, this))
                {
                    own.Add(c);
                }
            }
            return own;
        }

        private Bounds? ColliderBounds()
        {
            Bounds? all = null;
            foreach (Collider c in AttachedColliders())
            {
                Bounds b = c.WorldBounds();
                if (all.HasValue)
                {
                    Bounds grown = all.Value;
                    grown.Encapsulate(b);
                    all = grown;
                }
                else
                {
                    all = b;
                }
            }
            return all;
        }

        private Vector3 CentreOfMass()
        {
            Bounds? extent = ColliderBounds();
            return extent.HasValue ? extent.Value.center : transform.position;
        }

        private static Vector3 ClosestPoint(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        // One fixed step of this body.
        internal void Step(float dt)
        {
            Vector3 start = transform.position;
            if (isKinematic)
            {
                pendingAcceleration = pendingVelocityChange = Vector3.zero;
                pendingAngularAcceleration = pendingAngularVelocityChange = Vector3.zero;
                ApplyMoves();
                stepVelocity = dt > 0f ? (transform.position - start) / dt : Vector3.zero;
                return;
            }
            Vector3 gravity = useGravity ? Physics.gravity : Vector3.zero;
            Vector3 v = velocity + (gravity + pendingAcceleration) * dt + pendingVelocityChange;
            Vector3 w = angularVelocity + pendingAngularAcceleration * dt + pendingAngularVelocityChange;
            pendingAcceleration = pendingVelocityChange = Vector3.zero;
            pendingAngularAcceleration = pendingAngularVelocityChange = Vector3.zero;

            int frozen = (int)constraints;
            for (int axis = 0; axis < 3; axis++)
            {
                if ((frozen & (2 << axis)) != 0)
                {
                    v[axis] = 0f;
                }
            }
            if ((frozen & 112) != 0)
            {
                Vector3 local = Quaternion.Inverse(transform.rotation) * w;
                for (int axis = 0; axis < 3; axis++)
                {
                    if ((frozen & (16 << axis)) != 0)
                    {
                        local[axis] = 0f;
                    }
                }
                w = transform.rotation * local;
            }
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity)
            {
                w = w.normalized * maxAngularVelocity;
            }
            velocity = v;
            stepVelocity = v;
            angularVelocity = w;

            ApplyMoves();
            transform.position += v * dt;
            if (w.sqrMagnitude > 1E-12f)
            {
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            }
        }

        private void ApplyMoves()
        {
            if (pendingPosition.HasValue)
            {
                transform.position = pendingPosition.Value;
                pendingPosition = null;
            }
            if (pendingRotation.HasValue)
            {
                transform.rotation = pendingRotation.Value;
                pendingRotation = null;
            }
        }
    }
}

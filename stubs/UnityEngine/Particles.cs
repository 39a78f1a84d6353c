// Stand-in for Unity's particle system: ParticleSystem keeps its start values, its emission and
// velocity-over-lifetime modules (structs that write through to their system, as in Unity) and
// whether it is playing (it plays on awake); Emit counts particles alive for startLifetime in
// scaled time. Nothing is simulated or drawn. ParticleCollisionEvent and GetCollisionEvents
// return the collision events recorded for a system (see Collide).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing = true;
        private bool emissionEnabled = true;
        private MinMaxCurve emissionRate = new MinMaxCurve(10f);
        private MinMaxCurve velocityX;
        private MinMaxCurve velocityY;
        private MinMaxCurve velocityZ;
        private List<double> emittedDeaths = new List<double>();
        internal List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

        public Color startColor { get; set; } = Color.white;

        public float startLifetime { get; set; } = 5f;

        public float startSize { get; set; } = 1f;

        public float startSpeed { get; set; } = 5f;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        // test-facing read: Play/Stop state
        public bool isPlaying { get { return playing; } }

        // test-facing read: particles from Emit still within their lifetime
        public int particleCount
        {
            get
            {
                double now = Time.timeAsDouble;
                emittedDeaths.RemoveAll(death => death <= now);
                return emittedDeaths.Count;
            }
        }

        public void Play() { playing = true; hitColliders.Clear(); }

        public void Stop() { playing = false; }

        private readonly HashSet<Collider> hitColliders = new HashSet<Collider>();

        // Collisions, plainly (Physics.Simulate calls it each fixed step): a playing system whose
        // object has an OnParticleCollision receiver throws its particles along its forward; the
        // first solid collider within startSpeed * startLifetime is hit, once a play for each
        // collider that comes first in the path: the collision is recorded for GetCollisionEvents
        // and OnParticleCollision(the collider's object) is sent to the system's object.
        internal void Collide()
        {
            if (!playing || !gameObject.components.Exists(c => c is MonoBehaviour && Engine.HasMethod(c.GetType(), "OnParticleCollision")))
            {
                return;
            }
            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, startSpeed * startLifetime, Physics.AllLayers, QueryTriggerInteraction.Ignore)
                && hitColliders.Add(hit.collider))
            {
                collisionEvents.Clear();
                collisionEvents.Add(new ParticleCollisionEvent(hit.point, hit.normal, hit.collider));
                gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject);
            }
        }

        public void Emit(int count)
        {
            double death = Time.timeAsDouble + startLifetime;
            for (int i = 0; i < count; i++)
            {
                emittedDeaths.Add(death);
            }
        }

        public struct MinMaxCurve
        {
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMax = constant;
            }

            // as in Unity, the constant is the same value as constantMax
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.emissionEnabled = value; }
            }

            public MinMaxCurve rate
            {
                get { return system.emissionRate; }
                set { system.emissionRate = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve x
            {
                get { return system.velocityX; }
                set { system.velocityX = value; }
            }

            public MinMaxCurve y
            {
                get { return system.velocityY; }
                set { system.velocityY = value; }
            }

            public MinMaxCurve z
            {
                get { return system.velocityZ; }
                set { system.velocityZ = value; }
            }
        }
    }

    public struct ParticleCollisionEvent
    {
        private Vector3 m_Intersection;
        private Vector3 m_Normal;
        private Component m_ColliderComponent;

        internal ParticleCollisionEvent(Vector3 intersection, Vector3 normal, Component colliderComponent)
        {
            m_Intersection = intersection;
            m_Normal = normal;
            m_ColliderComponent = colliderComponent;
        }

        public Vector3 intersection { get { return m_Intersection; } }

        public Vector3 normal { get { return m_Normal; } }

        public Component colliderComponent { get { return m_ColliderComponent; } }
    }

    public static class ParticlePhysicsExtensions
    {
        // fills collisionEvents with the system's recorded collisions with go; returns their number
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            if (collisionEvents == null)
            {
                throw new ArgumentNullException("collisionEvents");
            }
            collisionEvents.Clear();
            foreach (ParticleCollisionEvent e in ps.collisionEvents)
            {
                if (e.colliderComponent != null && e.colliderComponent.gameObject == go)
                {
                    collisionEvents.Add(e);
                }
            }
            return collisionEvents.Count;
        }
    }
}

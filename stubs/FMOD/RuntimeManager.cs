// Stand-in for FMOD's Unity integration, FMODUnity.RuntimeManager: creates event instances,
// plays one-shots, attaches instances to objects and hands out buses and VCAs by path (the same
// one each time). It keeps every instance created and every one-shot played, for tests to read;
// all of it is cleared by Engine.Reset(). No banks are loaded: any event path is accepted.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public class OneShot
        {
            public string path;
            public Vector3 position;
            public GameObject attachedTo;
        }

        public static readonly List<EventInstance> instances = new List<EventInstance>();
        public static readonly List<OneShot> oneShots = new List<OneShot>();

        private static readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();
        private static readonly Dictionary<string, VCA> vcas = new Dictionary<string, VCA>();

        // What each StudioEventEmitter plays, kept here so that a cloned emitter starts silent.
        internal static readonly ConditionalWeakTable<StudioEventEmitter, StudioEventEmitter.State> emitters =
            new ConditionalWeakTable<StudioEventEmitter, StudioEventEmitter.State>();

        static RuntimeManager()
        {
            Engine.onReset += () =>
            {
                instances.Clear();
                oneShots.Clear();
                buses.Clear();
                vcas.Clear();
                emitters.Clear();
            };
        }

        public static EventInstance CreateInstance(string path)
        {
            EventInstance instance = new EventInstance(path);
            instances.Add(instance);
            return instance;
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            oneShots.Add(new OneShot { path = path, position = position });
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            oneShots.Add(new OneShot { path = path, position = gameObject.transform.position, attachedTo = gameObject });
        }

        // The instance then sounds where the transform is, for as long as the transform lives.
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            instance.attachedTransform = transform;
        }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out Bus bus))
            {
                bus = new Bus(path);
                buses[path] = bus;
            }
            return bus;
        }

        public static VCA GetVCA(string path)
        {
            if (!vcas.TryGetValue(path, out VCA vca))
            {
                vca = new VCA(path);
                vcas[path] = vca;
            }
            return vca;
        }
    }
}

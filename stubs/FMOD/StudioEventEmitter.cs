// Stand-in for FMOD's Unity integration components: StudioEventEmitter (plays its event as an
// instance attached to its object, with the parameters set on it; Stop stops it), EmitterRef and
// ParamRef (inspector data naming an emitter and parameter values), and the EventRef attribute
// that marks event path fields. No sound is played.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class StudioEventEmitter : MonoBehaviour
    {
        // Inspector fields: the event's path and whether Stop lets the event fade out.
        [EventRef]
        public string Event = "";
        public bool AllowFadeout = true;

        internal class State
        {
            public EventInstance instance;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        private State state { get { return RuntimeManager.emitters.GetValue(this, e => new State()); } }

        // The instance last played and not stopped since (null if none), for tests to read.
        public EventInstance instance { get { return state.instance; } }

        public void Play()
        {
            if (string.IsNullOrEmpty(Event))
            {
                return;
            }
            State s = state;
            if (s.instance != null)
            {
                s.instance.stop(STOP_MODE.IMMEDIATE);
                s.instance.release();
            }
            s.instance = RuntimeManager.CreateInstance(Event);
            RuntimeManager.AttachInstanceToGameObject(s.instance, transform, null);
            foreach (KeyValuePair<string, float> parameter in s.parameters)
            {
                s.instance.setParameterValue(parameter.Key, parameter.Value);
            }
            s.instance.start();
        }

        public void Stop()
        {
            State s = state;
            if (s.instance != null)
            {
                s.instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
                s.instance.release();
                s.instance = null;
            }
        }

        public void SetParameter(string name, float value)
        {
            State s = state;
            s.parameters[name] = value;
            if (s.instance != null)
            {
                s.instance.setParameterValue(name, value);
            }
        }
    }

    [Serializable]
    public class EmitterRef
    {
        public StudioEventEmitter Target;
        public ParamRef[] Params;
    }

    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}

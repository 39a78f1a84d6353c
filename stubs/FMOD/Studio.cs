// Stand-in for FMOD Studio's handles (1.x API, where they are classes): EventInstance,
// ParameterInstance, Bus and VCA. They keep their state (started, stopped and how, paused,
// released, parameter values by name, 3D position, cues triggered, pause, volume);
// no sound is played. Handles come from FMODUnity.RuntimeManager.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public class EventInstance
    {
        private readonly Dictionary<string, float> parameterValues = new Dictionary<string, float>();
        private Vector3 lastPosition;

        internal EventInstance(string path)
        {
            this.path = path;
        }

        // The state kept, for tests to read.
        public string path { get; private set; }
        public int startCount { get; private set; }
        public bool playing { get; private set; }
        public STOP_MODE? stopMode { get; private set; }
        public bool paused { get; private set; }
        public bool released { get; private set; }
        public int cueCount { get; private set; }
        // The parameter values set, by name (a parameter never set is at its default).
        public IReadOnlyDictionary<string, float> parameters { get { return parameterValues; } }
        public Transform attachedTransform { get; internal set; }

        // Where the event sounds: the attached object's position while it lives, else the last
        // one given by set3DAttributes (or by the attached object before it went).
        public Vector3 position
        {
            get
            {
                if (attachedTransform != null)
                {
                    lastPosition = attachedTransform.position;
                }
                return lastPosition;
            }
        }

        // A released instance goes once it is no longer playing; its handle is then invalid and
        // calls on it do nothing (FMOD answers them with ERR_INVALID_HANDLE).
        public bool isValid()
        {
            return !released || playing;
        }

        public void start()
        {
            if (!isValid())
            {
                return;
            }
            startCount++;
            playing = true;
        }

        public void stop(STOP_MODE mode)
        {
            if (!isValid() || !playing)
            {
                return;
            }
            playing = false;
            stopMode = mode;
        }

        public void release()
        {
            released = true;
        }

        public void setPaused(bool paused)
        {
            if (isValid())
            {
                this.paused = paused;
            }
        }

        public void getParameter(string name, out ParameterInstance instance)
        {
            instance = isValid() ? new ParameterInstance(this, name) : null;
        }

        public void setParameterValue(string name, float value)
        {
            if (isValid())
            {
                parameterValues[name] = value;
            }
        }

        public void set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (isValid())
            {
                lastPosition = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z);
            }
        }

        public void triggerCue()
        {
            if (isValid())
            {
                cueCount++;
            }
        }
    }

    // A handle on one parameter of one event instance.
    public class ParameterInstance
    {
        private readonly EventInstance owner;
        private readonly string name;

        internal ParameterInstance(EventInstance owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public void setValue(float value)
        {
            owner.setParameterValue(name, value);
        }
    }

    public class Bus
    {
        internal Bus(string path)
        {
            this.path = path;
        }

        public string path { get; private set; }
        public bool paused { get; private set; }

        public void setPaused(bool paused)
        {
            this.paused = paused;
        }
    }

    public class VCA
    {
        internal VCA(string path)
        {
            this.path = path;
        }

        public string path { get; private set; }
        public float volume { get; private set; } = 1f;

        public void setVolume(float volume)
        {
            this.volume = volume;
        }
    }
}

// Stand-in for Unity's animation: Animator (no controller or clips: it keeps its parameters by
// name, bools, floats with damping and triggers that stay set until reset, and its playback
// speed; no state machine runs, so every layer stays in its entry state, hash 0, and there is no
// root motion), AnimatorStateInfo, and AnimationCurve/Keyframe with Unity's hermite Evaluate.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // the parameter table belongs to one Animator: a clone made by Instantiate starts with
        // fresh parameters, as a new Animator does
        private ParameterTable table;

        public float speed { get; set; } = 1f;

        private ParameterTable parameters
        {
            get
            {
                if (table == null || table.owner != this)
                {
                    table = new ParameterTable(this);
                }
                return table;
            }
        }

        /// <summary>
        /// Any name is stored here; Unity warns and ignores a parameter its controller does not
        /// define.
        /// </summary>
        public void SetBool(string name, bool value) { parameters.bools[name] = value; }

        // test-facing read: a bool parameter, or whether a trigger is set
        public bool GetBool(string name)
        {
            bool value;
            return parameters.bools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value) { parameters.floats[name] = value; }

        // moves the parameter toward value, reaching about 63% of the way after dampTime
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                parameters.floats[name] = value;
                return;
            }
            float current = GetFloat(name);
            parameters.floats[name] = value + (current - value) * (float)Math.Exp(-deltaTime / dampTime);
        }

        // test-facing read of a float parameter (0 until set)
        public float GetFloat(string name)
        {
            float value;
            return parameters.floats.TryGetValue(name, out value) ? value : 0f;
        }

        // a trigger is a bool that stays set until ResetTrigger (no transition consumes it here)
        public void SetTrigger(string name) { parameters.bools[name] = true; }

        public void ResetTrigger(string name) { parameters.bools[name] = false; }

        /// <summary>
        /// layerIndex is ignored and every layer reports hash 0, where Unity reports the state that
        /// layer is in.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(0);
        }

        // no clips, so no root motion to apply
        public void ApplyBuiltinRootMotion()
        {
        }

        // Unity hashes names with CRC-32 (UTF-8)
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private sealed class ParameterTable
        {
            public readonly Animator owner;
            public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
            public readonly Dictionary<string, float> floats = new Dictionary<string, float>();

            public ParameterTable(Animator owner) { this.owner = owner; }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int m_FullPath;

        internal AnimatorStateInfo(int fullPathHash) { m_FullPath = fullPathHash; }

        public int fullPathHash { get { return m_FullPath; } }
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve;

        public AnimationCurve()
        {
            m_Curve = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
        }

        // hermite between the keys with their tangents, clamped to the first and last key
        public float Evaluate(float time)
        {
            Keyframe[] keys = m_Curve;
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            int last = keys.Length - 1;
            if (time >= keys[last].time)
            {
                return keys[last].value;
            }
            int i = 0;
            while (time >= keys[i + 1].time)
            {
                i++;
            }
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value; // constant (stepped) segment
            }
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}

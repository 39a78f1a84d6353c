// Stand-in for UnityEngine.MonoBehaviour and coroutines: Awake, OnEnable, Start, OnDisable found
// by name as Unity finds them; StartCoroutine/StopCoroutine with the yield instructions the game
// uses (null, WaitForSeconds on scaled time, WaitForSecondsRealtime, WaitForFixedUpdate, a nested
// IEnumerator or Coroutine, AsyncOperation). Coroutines stop when their object is disabled or
// destroyed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;

        public static void print(object message) { Debug.Log(message); }

        internal void OnActivated()
        {
            if (!awakened)
            {
                awakened = true;
                Engine.SendMessage(this, "Awake");
            }
            if (enabledFlag && !isDestroyed && gameObject.activeInHierarchy)
            {
                Engine.SendMessage(this, "OnEnable");
            }
        }

        internal void OnDeactivated()
        {
            if (awakened && enabledFlag)
            {
                Engine.SendMessage(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void OnEnabledChanged()
        {
            if (awakened && !isDestroyed && gameObject.activeInHierarchy)
            {
                Engine.SendMessage(this, enabledFlag ? "OnEnable" : "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (isDestroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (c.owner == this && c.root == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (c.owner == this)
                {
                    c.Stop();
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action complete;
        internal int framesLeft = Engine.sceneLoadFrames;
        private readonly int frames = Engine.sceneLoadFrames;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        // Called once a frame until done: loads for a few frames, then waits for activation.
        internal void Tick()
        {
            if (isDone)
            {
                return;
            }
            // Unlike Unity, where progress follows the real load, this stub raises progress evenly
            // over Engine.sceneLoadFrames ticks. With 3 frames it reads 0.3, 0.6 and then 0.9. On
            // the next tick with allowSceneActivation true it becomes 1, isDone turns true and
            // complete runs. While activation is held back it stays at 0.9, as in Unity.
            if (framesLeft > 0)
            {
                framesLeft--;
                progress = 0.9f * (frames - framesLeft) / frames;
                return;
            }
            if (allowSceneActivation)
            {
                progress = 1f;
                isDone = true;
                complete?.Invoke();
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private double resumeAt;
        private int yieldFrame;
        private int yieldFixedStep;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }

        internal bool WaitsForFixedUpdate { get { return waitingFor is WaitForFixedUpdate; } }

        // Whether what the coroutine waits for has come, in the frame's update phase.
        internal bool Ready()
        {
            if (done || yieldFrame >= Engine.frame)
            {
                return false;
            }
            switch (waitingFor)
            {
                case WaitForSeconds _:
                    return Time.timeAsDouble >= resumeAt;
                case WaitForSecondsRealtime _:
                    return Time.realtimeAsDouble >= resumeAt;
                case WaitForFixedUpdate _:
                    return false;
                case Coroutine inner:
                    return inner.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        internal void Resume()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, owner);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                yieldFrame = Engine.frame;
                yieldFixedStep = Engine.fixedStep;
                if (current is WaitForSeconds w)
                {
                    resumeAt = Time.timeAsDouble + w.seconds;
                }
                else if (current is WaitForSecondsRealtime r)
                {
                    resumeAt = Time.realtimeAsDouble + r.seconds;
                }
                return;
            }
        }

        internal void ResumeAfterFixedUpdate()
        {
            if (!done && waitingFor is WaitForFixedUpdate && yieldFixedStep < Engine.fixedStep)
            {
                waitingFor = null;
                Resume();
            }
        }
    }
}

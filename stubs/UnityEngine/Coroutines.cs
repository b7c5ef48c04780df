// Stand-in of the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool finished;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        // What the routine waits for after its last yield.
        internal object waitingFor;
        internal double resumeTime;
        internal int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    /// <summary>Runs the coroutines of every MonoBehaviour.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null && !coroutine.finished)
            {
                Finish(coroutine, false);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    Finish(coroutine, false);
                }
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }

        // Resumes what waits for the next frame, for time, or for an operation or another coroutine.
        internal static void ResumeAfterUpdate()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.finished || coroutine.yieldFrame == Time.frameCount || coroutine.waitingFor is WaitForEndOfFrame)
                {
                    continue;
                }
                object wait = coroutine.waitingFor;
                bool ready;
                if (wait is WaitForSeconds)
                {
                    ready = Time.timeAsDouble >= coroutine.resumeTime - 1e-6;
                }
                else if (wait is Coroutine other)
                {
                    ready = other.finished;
                }
                else if (wait is AsyncOperation operation)
                {
                    ready = operation.isDone;
                }
                else
                {
                    ready = true;
                }
                if (ready)
                {
                    Advance(coroutine);
                }
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (!coroutine.finished && coroutine.waitingFor is WaitForEndOfFrame)
                {
                    Advance(coroutine);
                }
            }
        }

        // Runs the routine up to its next yield and records what it waits for.
        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                bool more;
                try
                {
                    more = coroutine.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine, true);
                    return;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!more)
                {
                    Finish(coroutine, true);
                    return;
                }
                object current = coroutine.routine.Current;
                coroutine.yieldFrame = Time.frameCount;
                if (current is IEnumerator nested)
                {
                    // A nested routine runs as its own coroutine on the same script.
                    current = Start(coroutine.owner, nested);
                }
                if (current is Coroutine child && child.finished)
                {
                    continue;
                }
                coroutine.waitingFor = current;
                if (current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.timeAsDouble + wait.seconds;
                }
                else if (current is Coroutine other)
                {
                    other.waiters.Add(coroutine);
                }
                return;
            }
        }

        // Ends the coroutine; a natural end resumes at once the coroutines that wait for it.
        private static void Finish(Coroutine coroutine, bool completed)
        {
            coroutine.finished = true;
            running.Remove(coroutine);
            Coroutine[] waiting = coroutine.waiters.ToArray();
            coroutine.waiters.Clear();
            if (!completed)
            {
                return;
            }
            foreach (Coroutine waiter in waiting)
            {
                if (!waiter.finished && ReferenceEquals(waiter.waitingFor, coroutine) && !waiter.owner.isDestroyed && EngineHost.IsLive(waiter.owner.gameObject))
                {
                    Advance(waiter);
                }
            }
        }
    }
}

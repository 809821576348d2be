// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal bool m_Done, m_Stopped;
        internal object m_Waiting;        // what the routine yielded
        internal float m_ResumeTime;       // WaitForSeconds: scaled (or real) time to resume at
        internal int m_ResumeFrame;        // the first frame in which it may resume
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing in this stub resumes on WaitForFixedUpdate after a physics step: it falls to the
    /// default case in Ready and resumes in the next frame's coroutine pass. Unity resumes it after
    /// FixedUpdate on the fixed timestep.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_End;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { m_Routine = routine, m_Owner = owner, m_MethodName = method };
            owner.m_Coroutines.Add(c);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = c.m_Stopped = true;
            Remove(c);
            if (c.m_Waiting is Coroutine inner && inner.m_Owner == c.m_Owner && inner.m_MethodName == "<nested>") Stop(inner);
        }

        static void Remove(Coroutine c)
        {
            s_Running.Remove(c);
            c.m_Owner.m_Coroutines.Remove(c);
        }

        /// <summary>Runs the routine up to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Engine.ReportException(e); more = false; }
            if (c.m_Done) return; // stopped from inside
            if (!more) { Finish(c); return; }
            var y = c.m_Routine.Current;
            c.m_Waiting = y;
            c.m_ResumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: c.m_ResumeTime = Time.time + w.m_Seconds; break;
                case Coroutine inner:
                    if (inner.m_Done && !inner.m_Stopped) { c.m_ResumeFrame = Time.frameCount; Step(c); }
                    else inner.m_Waiters.Add(c);
                    break;
                case IEnumerator nested when !(y is CustomYieldInstruction):
                    var sub = Start(c.m_Owner, nested, "<nested>");
                    c.m_Waiting = sub;
                    if (sub.m_Done) Step(c); else sub.m_Waiters.Add(c);
                    break;
                case AsyncOperation op: op.m_Waiters.Add(c); if (op.isDone) { op.m_Waiters.Remove(c); c.m_ResumeFrame = Time.frameCount; } break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            Remove(c);
            foreach (var w in c.m_Waiters.ToArray()) if (!w.m_Done) Step(w);
            c.m_Waiters.Clear();
        }

        /// <summary>An AsyncOperation completed: the coroutines waiting on it go on.</summary>
        internal static void Completed(AsyncOperation op)
        {
            var waiters = op.m_Waiters.ToArray();
            op.m_Waiters.Clear();
            foreach (var w in waiters) if (!w.m_Done) Step(w);
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_Done || c.m_ResumeFrame > Time.frameCount) return false;
            if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) return false;
            switch (c.m_Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.m_ResumeTime;
                case WaitForEndOfFrame _: return false;
                case Coroutine _: return false;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal static void StepFrame()
        {
            foreach (var c in s_Running.ToArray()) if (Ready(c)) Step(c);
        }

        internal static void StepEndOfFrame()
        {
            foreach (var c in s_Running.ToArray())
                if (!c.m_Done && c.m_Waiting is WaitForEndOfFrame && c.m_Owner != null && c.m_Owner.gameObject.activeInHierarchy) Step(c);
        }

        internal static void Reset() => s_Running.Clear();
    }
}

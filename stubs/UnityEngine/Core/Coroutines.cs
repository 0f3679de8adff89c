// Stand-in for the Unity engine's coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitUntil/WaitWhile,
// CustomYieldInstruction, AsyncOperation) and the scheduler that resumes them once per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal MonoBehaviour m_Owner;
        internal bool m_Done, m_Stopped, m_EofSameFrame;
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_YieldFrame;
        internal Coroutine() { }
    }

    // Keeps only the duration: the same instance may be yielded again and again; the deadline belongs to the waiting coroutine.
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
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

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here; Unity reports values in between while the operation
        /// runs, such as 0.9 for a scene load held back by allowSceneActivation.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static bool s_InEof;

        public static Coroutine Start(IEnumerator routine, MonoBehaviour owner)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            owner?.m_Coroutines.Add(co);
            s_All.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until its next real wait (nested enumerators, including CustomYieldInstructions, run inline).
        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.m_Stopped) { Finish(co); return; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Stopped) { Finish(co); return; }
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                if (y is Coroutine c && c.m_Done) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.s_Time + w.m_Seconds;
                co.m_YieldFrame = EngineHost.FrameIndex;
                co.m_EofSameFrame = EngineHost.InStep && !s_InEof;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner?.m_Coroutines.Remove(co);
        }

        public static void Resume(bool eof)
        {
            s_InEof = eof;
            try
            {
                for (int i = 0, n = s_All.Count; i < n && i < s_All.Count; i++)
                {
                    var co = s_All[i];
                    if (co.m_Done) continue;
                    if (co.m_Stopped) { Finish(co); continue; }
                    if ((co.m_Wait is WaitForEndOfFrame) != eof) continue;
                    if (eof ? co.m_YieldFrame == EngineHost.FrameIndex && !co.m_EofSameFrame : co.m_YieldFrame >= EngineHost.FrameIndex) continue;
                    bool ready = co.m_Wait switch
                    {
                        WaitForSeconds _ => Time.s_Time >= co.m_ResumeAt - 1e-6,
                        Coroutine c => c.m_Done,
                        AsyncOperation op => op.isDone,
                        _ => true
                    };
                    if (ready) Advance(co);
                }
                s_All.RemoveAll(c => c.m_Done);
            }
            finally { s_InEof = false; }
        }

        public static void StopHost() { foreach (var c in s_All) if (c.m_Owner == null) c.m_Stopped = true; }
        public static void Reset() { foreach (var c in s_All) { c.m_Stopped = true; c.m_Done = true; } s_All.Clear(); }
    }
}

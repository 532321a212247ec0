// Stand-in for UnityEngine: Coroutine, yield instructions, AsyncOperation, and the scheduler that runs them. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Coroutines.Wait m_Wait;
        internal object m_WaitObject;
        internal float m_Until;
        internal int m_Frame;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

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
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1f;
                return false;
            }
        }
        public override void Reset() => m_WaitUntil = -1f;
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        internal void Complete()
        {
            if (isDone) return;
            progress = 1f; isDone = true;
            var c = m_Completed; m_Completed = null;
            if (c == null) return;
            foreach (Action<AsyncOperation> h in c.GetInvocationList())
            {
                try { h(this); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, Realtime, Custom, Fixed, EndOfFrame, Routine, Async }
        internal enum Phase { Update, Fixed, EndOfFrame }
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = method };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        public static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Running.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && !c.m_Done && match(c)) Finish(c);
        }
        static void Finish(Coroutine c) { c.m_Done = true; c.m_Stack.Clear(); s_Running.Remove(c); }
        public static void Clear() { foreach (var c in s_Running.ToArray()) Finish(c); }

        public static void Step(Phase phase)
        {
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                var o = c.m_Owner;
                if (o == null || !o.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                if (Due(c, phase)) Advance(c);
            }
        }

        static bool Due(Coroutine c, Phase phase)
        {
            switch (c.m_Wait)
            {
                case Wait.Fixed: return phase == Phase.Fixed && Time.fixedTime > c.m_Until;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || Time.frameCount <= c.m_Frame) return false;
            switch (c.m_Wait)
            {
                case Wait.Seconds: return Time.time >= c.m_Until;
                case Wait.Realtime: return Time.realtimeSinceStartup >= c.m_Until;
                case Wait.Custom: return !((CustomYieldInstruction)c.m_WaitObject).keepWaiting;
                case Wait.Routine: return ((Coroutine)c.m_WaitObject).m_Done;
                case Wait.Async: return ((AsyncOperation)c.m_WaitObject).isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            c.m_Wait = Wait.None; c.m_WaitObject = null;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                c.m_Frame = Time.frameCount;
                switch (y)
                {
                    case null: c.m_Wait = Wait.NextFrame; return;
                    case WaitForSeconds ws: c.m_Wait = Wait.Seconds; c.m_Until = Time.time + ws.m_Seconds; return;
                    case WaitForSecondsRealtime wr: c.m_Wait = Wait.Realtime; c.m_Until = Time.realtimeSinceStartup + wr.waitTime; return;
                    case WaitForFixedUpdate _: c.m_Wait = Wait.Fixed; c.m_Until = Time.fixedTime; return;
                    case WaitForEndOfFrame _: c.m_Wait = Wait.EndOfFrame; return;
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        c.m_Wait = Wait.Custom; c.m_WaitObject = cy; return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        c.m_Wait = Wait.Routine; c.m_WaitObject = other; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_Wait = Wait.Async; c.m_WaitObject = op; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    default: c.m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }

    internal static class Invoker
    {
        sealed class Entry { public MonoBehaviour Owner; public string Method; public float At, Repeat; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (Messages.FindMethod(owner.GetType(), method, 0) == null) { Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called."); return; }
            s_Entries.Add(new Entry { Owner = owner, Method = method, At = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }
        public static void Cancel(MonoBehaviour owner, string method) => s_Entries.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        public static bool IsInvoking(MonoBehaviour owner, string method) => s_Entries.Any(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        public static void Clear() => s_Entries.Clear();
        public static void Step()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (e.Owner == null) { s_Entries.Remove(e); continue; }
                if (Time.time < e.At || !e.Owner.m_GameObject.activeInHierarchy) continue;
                if (e.Repeat > 0f) e.At += e.Repeat; else s_Entries.Remove(e);
                Messages.Call(e.Owner, Messages.FindMethod(e.Owner.GetType(), e.Method, 0));
            }
        }
    }
}

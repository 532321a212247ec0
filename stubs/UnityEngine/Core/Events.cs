// Stand-in for UnityEngine.Events: UnityEvent(s) with persistent calls (set from data) and runtime listeners, UnityAction delegates. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }
    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    // A call chosen in the data: a public method of the target (of a GameObject target: of it or one of its components), called
    // with the argument when one is written, else with the event's arguments when the method takes them, else with none.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;

        /// <summary>
        /// Runs each persistent call whenever its target is alive; Unity skips calls whose state is
        /// Off.
        /// </summary>
        internal void Invoke(object[] args)
        {
            if (!Object.Alive(target)) return;
            var candidates = target is GameObject go ? new Object[] { go }.Concat(go.GetComponents<Component>()) : new[] { target };
            foreach (var o in candidates)
                foreach (var m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == method))
                {
                    var ps = m.GetParameters();
                    if (argument != null && ps.Length == 1) { m.Invoke(o, new[] { Convert.ChangeType(argument, ps[0].ParameterType) }); return; }
                    if (argument == null && ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(b => b)
                        || argument == null && ps.Length == 0) { m.Invoke(o, ps.Length == 0 ? null : args); return; }
                }
            Debug.LogWarning($"UnityEvent: {target.name} has no method {method} for this call.");
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();
        internal void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
        internal void Remove(Delegate d)
        {
            if (d == null) return;
            // Removes the last matching listener, comparing target and method like delegate equality.
            for (int i = m_Listeners.Count - 1; i >= 0; i--)
                if (m_Listeners[i].Equals(d)) { m_Listeners.RemoveAt(i); return; }
        }
        public void RemoveAllListeners() => m_Listeners.Clear();
        public int GetPersistentEventCount() => persistentCalls?.Count ?? 0;
        public string GetPersistentMethodName(int index) => persistentCalls[index].method;
        public Object GetPersistentTarget(int index) => persistentCalls[index].target;
        /// <summary>
        /// Has no effect in this stub, so the call keeps running; Unity switches the persistent
        /// call off or on by the given state.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }
        // Stand-in: number of runtime listeners (tests).
        public int ListenerCount => m_Listeners.Count;
        // As Unity does: the persistent calls first, then the runtime listeners.
        internal void Raise(Action<Delegate> call, params object[] args)
        {
            foreach (var p in persistentCalls?.ToArray() ?? new PersistentCall[0])
            {
                try { p.Invoke(args); } catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException ?? e : e); }
            }
            foreach (var d in m_Listeners.ToArray())
            {
                try { call(d); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0), arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1), arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2), arg0, arg1, arg2);
    }
}

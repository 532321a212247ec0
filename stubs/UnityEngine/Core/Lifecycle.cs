// Stand-in for UnityEngine: engine messages (Awake, OnEnable, Start, Update, ..., OnDestroy) found by reflection, activation and destruction. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives engine messages through reflection. Messages looks up each type's message methods and
    /// execution order and caches them. Lifecycle keeps per-component flags (awoken, enable called,
    /// destroyed) that stop Awake, OnEnable, OnDisable and OnDestroy from being called again.
    /// Activation changes cascade down the transform tree and stop coroutines on deactivation. A
    /// loop list of components with per-frame messages is re-sorted lazily when marked dirty.
    /// Destroy requests are queued with a due time and run by FlushDestroyQueue, and destroying a
    /// GameObject tears down its whole subtree.
    /// </summary>
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnGUI, OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
        public bool Loop;
        public int Order;
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        public static Messages For(Type t)
        {
            if (s_Cache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnGUI = FindMethod(t, "OnGUI", 0),
                OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1),
                OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
            };
            m.Loop = m.Start != null || m.Update != null || m.LateUpdate != null || m.FixedUpdate != null || m.OnGUI != null;
            return s_Cache[t] = m;
        }

        // Most-derived declaration wins; private methods of base classes are found too.
        public static MethodInfo FindMethod(Type t, string name, int argCount)
        {
            for (var x = t; x != null && x != typeof(Component) && x != typeof(Object) && x != typeof(object); x = x.BaseType)
                foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition) return mi;
            return null;
        }

        public static object Call(Object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<Component> s_Loop = new List<Component>();
        static bool s_LoopDirty;
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();

        public static void Register(Component c)
        {
            if (c is Transform || !Messages.For(c.GetType()).Loop) return;
            s_Loop.Add(c);
            s_LoopDirty = true;
        }
        public static Component[] LoopSnapshot()
        {
            if (s_LoopDirty)
            {
                s_Loop.RemoveAll(c => c.m_Destroyed);
                var sorted = s_Loop.OrderBy(c => Messages.For(c.GetType()).Order).ToList();
                s_Loop.Clear(); s_Loop.AddRange(sorted);
                s_LoopDirty = false;
            }
            return s_Loop.ToArray();
        }
        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        public static void EnsureAwake(Component c)
        {
            if (c.m_Awoken || c is Transform) return;
            c.m_Awoken = true;
            Messages.Call(c, Messages.For(c.GetType()).Awake);
        }
        public static void Enable(Component c)
        {
            if (c.m_EnableCalled || c.m_Destroyed || c is Transform) return;
            EnsureAwake(c);
            if (c.m_Destroyed || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy) return;
            c.m_EnableCalled = true;
            Messages.Call(c, Messages.For(c.GetType()).OnEnable);
        }
        public static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Messages.Call(c, Messages.For(c.GetType()).OnDisable);
        }
        /// <summary>
        /// Awake runs here even when the GameObject is inactive, unlike Unity, which delays Awake
        /// until the GameObject first becomes active.
        /// </summary>
        public static void OnAdded(Component c) { EnsureAwake(c); if (IsEnabled(c)) Enable(c); }

        public static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }
        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.m_Destroyed || c is Transform) continue;
                EnsureAwake(c);
                if (IsEnabled(c) && go.activeInHierarchy) Enable(c);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(ch.m_GameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); }
                if (!c.m_Destroyed) Disable(c);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }

        // ---- destruction ----
        public static void QueueDestroy(Object obj, float t)
        {
            foreach (var e in s_DestroyQueue) if (ReferenceEquals(e.obj, obj) && t <= 0f) return;
            s_DestroyQueue.Add((obj, t <= 0f ? float.NegativeInfinity : Time.time + t));
        }
        public static void FlushDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = s_DestroyQueue.Where(e => e.time <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(e => e.time <= Time.time);
            foreach (var e in due) DestroyNow(e.obj);
        }
        internal static void ClearDestroyQueue() => s_DestroyQueue.Clear();

        public static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError($"Destroying the transform component is not permitted. Destroy the GameObject '{t.name}' instead."); break;
                case Component c:
                    if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invoker.Cancel(mb, null); }
                    Disable(c);
                    if (c.m_Awoken) Messages.Call(c, Messages.For(c.GetType()).OnDestroy);
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    var m = Messages.FindMethod(obj.GetType(), "OnDestroy", 0);
                    if (m != null) Messages.Call(obj, m);
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invoker.Cancel(mb, null); }
                    if (c.m_Awoken && !c.m_Destroyed) { c.m_Awoken = false; Messages.Call(c, Messages.For(c.GetType()).OnDestroy); }
                }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (var g in all)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
            }
            GameObject.s_All.RemoveAll(g => g.m_Destroyed);
            s_LoopDirty = true;
        }
        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, into);
        }

        public static void SendMessage(GameObject go, string method, object value, SendMessageOptions options, bool broadcast)
        {
            bool found = false;
            var targets = broadcast ? go.Descend(true) : go.m_Components.ToArray();
            foreach (var c in targets.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var m = Messages.FindMethod(c.GetType(), method, 1) ?? Messages.FindMethod(c.GetType(), method, 0);
                if (m == null) continue;
                found = true;
                Messages.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>());
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {method} has no receiver!");
        }

        public static void BroadcastApplicationMessage(Func<Messages, MethodInfo> pick, params object[] args)
        {
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && !(c is Transform) && IsEnabled(c)) Messages.Call(c, pick(Messages.For(c.GetType())), args);
        }
    }
}

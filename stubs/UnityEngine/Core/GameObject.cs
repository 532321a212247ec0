// Stand-in for UnityEngine: GameObject (components, activation, scene membership, assets). Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAssetRoot, m_IsPlaceholder;
        internal SceneData m_Scene;
        /// <summary>
        /// Any int is stored; Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted; Unity throws for a tag that is not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            Init(name, components != null && components.Contains(typeof(RectTransform)), false);
            if (components != null)
                foreach (var t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool asset) { Init(name, rect, asset); }

        void Init(string name, bool rect, bool asset)
        {
            m_Name = name ?? "";
            m_IsAssetRoot = asset;
            if (!asset) m_Scene = SceneManager.TargetScene;
            var tr = rect ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Transform = tr;
            m_Components.Add(tr);
            s_All.Add(this);
        }

        // Stand-in: a prefab-like GameObject that is in no scene and runs no lifecycle.
        public static GameObject CreateAsset(string name) => new GameObject(name, false, true);
        public bool IsAsset { get { var r = this; while (r.m_Transform.m_Parent != null) r = r.m_Transform.m_Parent.m_GameObject; return r.m_IsAssetRoot; } }

        internal bool InPlaceholder { get { for (var t = m_Transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_IsPlaceholder) return true; return false; } }
        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        public Scene scene { get { var r = m_Transform.root.m_GameObject; return r.m_IsAssetRoot ? default : new Scene(r.m_Scene); } }
        public bool activeSelf => m_ActiveSelf;
        internal bool ActiveChain { get { for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; } }
        public bool activeInHierarchy => !m_Destroyed && ActiveChain && !IsAsset;
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            var was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.ActivationChanged(this, was);
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// Matches only the exact name; Unity's Find also takes a slash-separated path such as
        /// "Parent/Child".
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in s_All.ToArray())
                if (!go.m_Destroyed && !go.IsAsset && go.activeInHierarchy && go.m_Name == name) return go;
            return null;
        }
        public static GameObject FindWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string t) => FindWithTag(t);
        public static GameObject[] FindGameObjectsWithTag(string t) =>
            s_All.Where(go => !go.m_Destroyed && !go.IsAsset && go.activeInHierarchy && go.tag == t).ToArray();
        /// <summary>
        /// Makes an empty object named after the type; Unity adds a MeshFilter, a MeshRenderer and
        /// a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent requires a Component type: " + type);
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.ReplaceWithRect();
                return m_Transform;
            }
            // Unity refuses to add an abstract component type; this stub substitutes the concrete
            // type that TypeHelper.Concrete finds, and throws only when none is found.
            if (type.IsAbstract) type = TypeHelper.Concrete(type) ?? throw new ArgumentException("Cannot add abstract component " + type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = AddRaw(type);
            Placeholders.FillComponent(c);
            if (activeInHierarchy && !c.m_Destroyed) Lifecycle.OnAdded(c);
            return c;
        }

        internal Component AddRaw(Type type)
        {
            var prev = Component.s_Constructing;
            Component.s_Constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { c = ConstructWithoutOwnConstructor(type); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component.s_Constructing = prev; }
            c.m_GameObject = this;
            m_Components.Add(c);
            Lifecycle.Register(c);
            return c;
        }

        // A script whose class declares only constructors with parameters (Enemy): Unity makes it without running one of
        // them; the base classes' parameterless constructors still set the engine's fields.
        static Component ConstructWithoutOwnConstructor(Type type)
        {
            var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                var ctor = t.GetConstructor(flags, null, Type.EmptyTypes, null);
                if (ctor != null) { ctor.Invoke(c, null); break; }
            }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var c in Descend(includeInactive)) if (c is T t) return t; return default; }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => Descend(includeInactive).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descend(includeInactive).OfType<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Descend(includeInactive).Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) { foreach (var c in Ascend(includeInactive)) if (c is T t) return t; return default; }
        public Component GetComponentInParent(Type type) => Ascend(false).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Ascend(includeInactive).OfType<T>().ToArray();

        // Depth-first: self, then children in order. Inactive objects (and their subtrees) are skipped unless asked.
        internal IEnumerable<Component> Descend(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
                var ch = go.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_GameObject);
            }
        }
        IEnumerable<Component> Ascend(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.ActiveChain) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Lifecycle.SendMessage(this, methodName, value, options, false);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Lifecycle.SendMessage(this, methodName, value, options, true);
    }
}

// Stand-in for UnityEngine: Unity's serialized-field rules, Instantiate's cloning, type lookup. Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class TypeHelper
    {
        static readonly Dictionary<string, Type> s_ByName = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;

        static IEnumerable<Type> AllTypes()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in ts) yield return t;
            }
        }
        public static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_ByName)
            {
                if (s_ByName.TryGetValue(name, out var t)) return t;
                t = Type.GetType(name, false) ?? AllTypes().Where(x => x.FullName == name).FirstOrDefault()
                    ?? AllTypes().Where(x => x.Name == name && !x.IsNested && x.IsPublic).OrderBy(x => x.FullName).FirstOrDefault()
                    ?? AllTypes().Where(x => x.Name == name).OrderBy(x => x.FullName).FirstOrDefault();
                return s_ByName[name] = t;
            }
        }
        // A concrete type for an abstract one (e.g. Collider -> a collider the stand-ins define), else null.
        public static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters) return t;
            lock (s_Concrete)
            {
                if (s_Concrete.TryGetValue(t, out var c)) return c;
                c = AllTypes().Where(x => !x.IsAbstract && !x.IsInterface && !x.ContainsGenericParameters && t.IsAssignableFrom(x))
                    .OrderBy(x => x.Assembly == t.Assembly ? 0 : 1).ThenBy(x => x.FullName).FirstOrDefault();
                return s_Concrete[t] = c;
            }
        }
        public static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }
        public static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        // Unity's rule: public or [SerializeField] (also [SerializeReference], Odin's [OdinSerialize]), not static/readonly/const/[NonSerialized], no delegates.
        public static bool IsSerialized(FieldInfo f)
        {
            // The field's type is never checked, so a public Dictionary or interface-typed field
            // counts as serialized here, whereas Unity skips fields whose type it cannot
            // serialize.
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsPublic) return true;
            foreach (var a in f.GetCustomAttributes(false))
                if (a is SerializeField || a is SerializeReference || a.GetType().Name == "OdinSerializeAttribute") return true;
            return false;
        }
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        // Fields Unity would serialize for a game type, from the base class down.
        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var r)) return r;
                var chain = new List<Type>();
                for (var x = type; x != null && !IsCore(x); x = x.BaseType) chain.Insert(0, x);
                r = chain.SelectMany(x => x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(IsSerialized).ToArray();
                return s_Fields[type] = r;
            }
        }
        public static string CleanName(string fieldName)
        {
            if (fieldName.StartsWith("<") && fieldName.EndsWith(">k__BackingField")) return fieldName.Substring(1, fieldName.IndexOf('>') - 1);
            return fieldName;
        }
        public static bool IsUnitySerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(IEnumerable).IsAssignableFrom(t);
        public static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
    }

    // Object.Instantiate: clones a GameObject tree (or a ScriptableObject / other asset), remapping references into the clone.
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go: return CloneTree(go, parent, worldSpace, pos, rot, out _);
                case Component c:
                    CloneTree(c.gameObject, parent, worldSpace, pos, rot, out var map);
                    return (Object)map[c];
                case ScriptableObject so:
                    // The copy gets no Awake or OnEnable call in this stub, unlike a Unity clone
                    // of a ScriptableObject.
                    var copy = (ScriptableObject)TypeHelper.New(so.GetType());
                    CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                    copy.m_Name = so.m_Name + "(Clone)";
                    return copy;
                default:
                    var o = original.CloneShallow();
                    o.m_Name = original.m_Name + "(Clone)";
                    return o;
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Shell(src, null, map);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, 0);
            root.m_IsAssetRoot = false;
            root.m_Scene = SceneManagement.SceneManager.TargetScene;
            var t = root.m_Transform;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot ?? Quaternion.identity; }
            else if (src.m_Transform.m_Parent != null && (parent == null || worldSpace)) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }
            if (root.activeInHierarchy) Lifecycle.ActivationChanged(root, false);
            return root;
        }

        static GameObject Shell(GameObject src, GameObject parentShell, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_Name, src.m_Transform is RectTransform, parentShell == null)
            { layer = src.layer, tag = src.tag, isStatic = src.isStatic, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            var st = src.m_Transform; var dt = go.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr) ((RectTransform)dt).CopyRect(sr);
            if (parentShell != null) { dt.m_Parent = parentShell.m_Transform; parentShell.m_Transform.m_Children.Add(dt); }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
            }
            foreach (var ch in st.m_Children.ToArray()) Shell(ch.m_GameObject, go, map);
            return go;
        }

        // Game types: their serialized fields. Stand-in types (same assembly as this file): all non-readonly fields.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var x = src.GetType(); x != null && !TypeHelper.IsCore(x); x = x.BaseType)
            {
                bool stub = x.Assembly == TypeHelper.StubAssembly;
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (stub ? f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) : !TypeHelper.IsSerialized(f)) continue;
                    var v = f.GetValue(src);
                    if (v is UnityEventBase e) { f.SetValue(dst, CloneEvent(e, f.GetValue(dst), map)); continue; }
                    f.SetValue(dst, CloneValue(v, map, depth));
                }
            }
        }

        // A clone's event starts without runtime listeners; its persistent calls are the original's, targets inside the clone remapped.
        static UnityEventBase CloneEvent(UnityEventBase src, object existing, Dictionary<object, object> map)
        {
            var e = existing as UnityEventBase ?? (UnityEventBase)TypeHelper.New(src.GetType());
            e.persistentCalls = src.persistentCalls?.Select(c => new PersistentCall
                { target = c.target != null && map.TryGetValue(c.target, out var m) ? (Object)m : c.target, method = c.method, argument = c.argument }).ToList();
            return e;
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null [Serializable] class field stays null in the clone, whereas Unity's
            // serializer fills such a field with a new instance unless it is a
            // [SerializeReference].
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            // Past this depth the original object is shared by reference rather than copied,
            // whereas Unity stops serializing beyond its depth limit.
            if (t.IsValueType || v is string || depth > 8) return v;
            if (v is Delegate) return null;
            if (v is UnityEventBase ev) return CloneEvent(ev, null, map);
            if (v is Array arr && arr.Rank == 1)
            {
                var a = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                return a;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var e in (IList)v) l.Add(CloneValue(e, map, depth + 1));
                    return l;
                }
                // The new collection gets the original's entries, whereas Unity does not serialize
                // these collections, so its clone keeps the field's initial value.
                if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>)) return Activator.CreateInstance(t, v);
            }
            // The copy keeps the value's runtime type, whereas Unity, without
            // [SerializeReference], serializes by the declared field type, so a derived instance
            // comes back as the base type.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable))
            {
                var n = TypeHelper.New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}

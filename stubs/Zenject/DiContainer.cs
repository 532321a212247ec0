// Stand-in for Zenject: DiContainer (bindings, resolution, constructor/member injection, instantiation, prefabs). Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// A container of bindings. A child container (CreateSubContainer, a scene's container under the
    /// project's) asks its parent when it has no binding for a contract. AsSingle is one instance
    /// per concrete type (and source) per container, shared by every statement and contract.
    /// </summary>
    public class DiContainer
    {
        private readonly List<BindInfo> _bindings = new List<BindInfo>();
        private readonly Dictionary<object, object> _singletons = new Dictionary<object, object>();
        private readonly DiContainer _parent;

        // Objects already injected (FromInstance objects, scene objects, created instances): injected once.
        private static readonly ConditionalWeakTable<object, object> s_injected = new ConditionalWeakTable<object, object>();
        private static readonly Dictionary<Type, InjectMember[]> s_members = new Dictionary<Type, InjectMember[]>();
        [ThreadStatic] private static List<(DiContainer, Type)> s_constructing;
        [ThreadStatic] private static int s_depth;
        private const int MaxDepth = 200;

        public DiContainer() { }

        public DiContainer(DiContainer parentContainer) { _parent = parentContainer; }

        public DiContainer[] ParentContainers => _parent == null ? Array.Empty<DiContainer>() : new[] { _parent };

        /// <summary>Parent transform for GameObjects the container creates (the ProjectContext sets its own).</summary>
        public Transform DefaultParent { get; set; }

        public DiContainer CreateSubContainer() => new DiContainer(this);

        // ------------------------------------------------------------------ binding

        public ConcreteIdBinder Bind<TContract>() => Bind(typeof(TContract));
        public ConcreteIdBinder Bind<T1, T2>() => Bind(typeof(T1), typeof(T2));
        public ConcreteIdBinder Bind<T1, T2, T3>() => Bind(typeof(T1), typeof(T2), typeof(T3));
        public ConcreteIdBinder Bind<T1, T2, T3, T4>() => Bind(typeof(T1), typeof(T2), typeof(T3), typeof(T4));
        public ConcreteIdBinder Bind<T1, T2, T3, T4, T5>() => Bind(typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5));

        public ConcreteIdBinder Bind(params Type[] contractTypes)
        {
            if (contractTypes == null || contractTypes.Length == 0 || contractTypes.Any(t => t == null))
                throw new ZenjectException("Bind() needs at least one non-null contract type.");
            var info = new BindInfo(this, contractTypes.Distinct());
            _bindings.Add(info);
            return new ConcreteIdBinder(info);
        }

        /// <summary>Binds every interface of T to T.</summary>
        public ConcreteIdBinder BindInterfacesTo<T>() => BindInterfacesTo(typeof(T));

        public ConcreteIdBinder BindInterfacesTo(Type concreteType)
        {
            var info = new BindInfo(this, concreteType.GetInterfaces()) { ConcreteTypes = new List<Type> { concreteType } };
            _bindings.Add(info);
            return new ConcreteIdBinder(info);
        }

        /// <summary>Binds T and every interface of T to T.</summary>
        public ConcreteIdBinder BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public ConcreteIdBinder BindInterfacesAndSelfTo(Type concreteType)
        {
            var contracts = new List<Type>(concreteType.GetInterfaces()) { concreteType };
            var info = new BindInfo(this, contracts) { ConcreteTypes = new List<Type> { concreteType } };
            _bindings.Add(info);
            return new ConcreteIdBinder(info);
        }

        /// <summary>Binds the declared type T to the given instance.</summary>
        public ConcreteIdBinder BindInstance<T>(T instance) => Bind(typeof(T)).FromInstance(instance);

        public bool HasBinding<TContract>() => HasBinding(typeof(TContract));

        /// <summary>True if this container or one of its parents has a binding for the contract (and id).</summary>
        public bool HasBinding(Type contractType, object identifier = null)
        {
            for (var c = this; c != null; c = c._parent)
                if (c.Matches(contractType, identifier).Count > 0) return true;
            return false;
        }

        // ------------------------------------------------------------------ resolving

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contractType) => ResolveMember(contractType, null, false, null, null, null, ArgList.Empty);

        public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));

        public object TryResolve(Type contractType) => ResolveMember(contractType, null, true, null, null, null, ArgList.Empty);

        /// <summary>Every binding of the contract in this container and its parents (this container's first).</summary>
        public List<TContract> ResolveAll<TContract>() => ResolveAllCore(typeof(TContract), null, new InjectContext(this, typeof(TContract))).Cast<TContract>().ToList();

        public IList ResolveAll(Type contractType) => MakeCollection(typeof(List<>).MakeGenericType(contractType), contractType,
            ResolveAllCore(contractType, null, new InjectContext(this, contractType)));

        // ------------------------------------------------------------------ instantiating and injecting

        /// <summary>Builds a new T (constructor + [Inject] members); extra args are matched by type first.</summary>
        public T Instantiate<T>(params object[] extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public object Instantiate(Type concreteType, params object[] extraArgs)
        {
            var ctx = new InjectContext(this, concreteType) { ObjectType = concreteType };
            return Construct(concreteType, new ArgList(extraArgs), ctx, null);
        }

        /// <summary>Injects [Inject] fields, properties and methods of an existing object.</summary>
        public void Inject(object injectable) => Inject(injectable, null);

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            if (injectable == null) throw new ZenjectException("Inject: the object is null.");
            InjectMembers(injectable, new ArgList(extraArgs?.ToArray()), null);
        }

        /// <summary>Injects every MonoBehaviour of a GameObject and its children (inactive ones too).</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                InjectMembers(mb, ArgList.Empty, null);
        }

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefabCore(prefab, null, false, null, null, null, ArgList.Empty, out _, null);

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) =>
            InstantiatePrefabCore(prefab, parentTransform, true, null, null, null, ArgList.Empty, out _, null);

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            InstantiatePrefabCore(prefab, parentTransform, true, position, rotation, null, ArgList.Empty, out _, null);

        /// <summary>Clones the prefab, injects all its MonoBehaviours and returns the clone's T component.</summary>
        public T InstantiatePrefabForComponent<T>(Object prefab) => (T)InstantiatePrefabForComponent(typeof(T), prefab, null, false, null, null);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) =>
            (T)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, true, null, null);

        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            (T)InstantiatePrefabForComponent(typeof(T), prefab, parentTransform, true, position, rotation);

        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs) =>
            (T)InstantiatePrefabForComponent(typeof(T), prefab, null, false, null, null, extraArgs);

        public object InstantiatePrefabForComponent(Type componentType, Object prefab, Transform parentTransform, bool parentGiven,
            Vector3? position, Quaternion? rotation, IEnumerable<object> extraArgs = null)
        {
            InstantiatePrefabCore(prefab, parentTransform, parentGiven, position, rotation, componentType,
                new ArgList(extraArgs?.ToArray()), out var component, null);
            return component;
        }

        /// <summary>Adds a T to the GameObject and injects it.</summary>
        public T InstantiateComponent<T>(GameObject gameObject, params object[] extraArgs) where T : Component =>
            (T)InstantiateComponent(typeof(T), gameObject, extraArgs);

        public Component InstantiateComponent(Type componentType, GameObject gameObject, params object[] extraArgs)
        {
            var component = gameObject.AddComponent(componentType);
            InjectMembers(component, new ArgList(extraArgs), null);
            return component;
        }

        public T InstantiateComponentOnNewGameObject<T>(string gameObjectName = null, params object[] extraArgs) where T : Component =>
            (T)NewComponentOnNewGameObject(typeof(T), gameObjectName, new ArgList(extraArgs), null, null);

        // ------------------------------------------------------------------ internals: lookup

        internal IEnumerable<Provider> LocalProviders() => _bindings.SelectMany(b => b.Providers()).ToList();

        internal IEnumerable<BindInfo> LocalBindings => _bindings;

        private List<Provider> Matches(Type contract, object identifier)
        {
            var result = new List<Provider>();
            foreach (var info in _bindings)
                if (Equals(info.Id, identifier))
                    foreach (var p in info.Providers())
                        if (p.Contract == contract) result.Add(p);
            return result;
        }

        /// <summary>Argument, then the container chain, then a collection of all bindings, then optional default, else an error.</summary>
        private object ResolveMember(Type type, object id, bool optional, object defaultValue, InjectContext parent,
            InjectMember memberInfo, ArgList args, Type objectType = null, object objectInstance = null, string memberName = null)
        {
            if (id == null && args.TryTake(type, out var arg)) return arg;
            var ctx = new InjectContext(this, type, id, optional)
            {
                ObjectType = objectType, ObjectInstance = objectInstance, MemberName = memberName, ParentContext = parent,
            };
            if (TryResolveCore(ctx, out var value)) return value;
            // In this stub, a null extra argument fills the member only after the container chain
            // finds no binding. Zenject has no such step, since its untyped argument lists do not
            // accept null.
            if (id == null && args.TryTakeNull(type)) return null;
            if (optional) return defaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            throw new ZenjectException($"Unable to resolve '{Describe(type)}'{(id != null ? " with id '" + id + "'" : "")}"
                + (objectType != null ? $" while building '{Describe(objectType)}'" + (memberName != null ? $" (member '{memberName}')" : "") : "")
                + ": no binding in the container or its parents.");
        }

        private bool TryResolveCore(InjectContext ctx, out object value)
        {
            var type = ctx.MemberType;
            if (type == typeof(DiContainer) && ctx.Identifier == null) { value = this; return true; }
            for (var c = this; c != null; c = c._parent)
            {
                var matches = c.Matches(type, ctx.Identifier);
                if (matches.Count == 1) { value = c.Provide(matches[0], ctx); return true; }
                if (matches.Count > 1)
                    throw new ZenjectException($"Found {matches.Count} bindings for '{Describe(type)}'"
                        + (ctx.ObjectType != null ? $" while building '{Describe(ctx.ObjectType)}'" : "")
                        + $" when one was expected; ask for List<{Describe(type)}> to get them all.");
            }
            var element = CollectionElement(type);
            if (element != null)
            {
                value = MakeCollection(type, element, ResolveAllCore(element, ctx.Identifier, ctx));
                return true;
            }
            value = null;
            return false;
        }

        private List<object> ResolveAllCore(Type contract, object id, InjectContext ctx)
        {
            var result = new List<object>();
            for (var c = this; c != null; c = c._parent)
                foreach (var p in c.Matches(contract, id))
                    result.Add(c.Provide(p, new InjectContext(c, contract, id) { ObjectType = ctx.ObjectType, ParentContext = ctx }));
            return result;
        }

        private static Type CollectionElement(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
            if (!type.IsGenericType) return null;
            var def = type.GetGenericTypeDefinition();
            if (def == typeof(List<>) || def == typeof(IEnumerable<>) || def == typeof(IList<>) || def == typeof(ICollection<>)
                || def == typeof(IReadOnlyList<>) || def == typeof(IReadOnlyCollection<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        private static IList MakeCollection(Type collectionType, Type element, List<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items) list.Add(item);
            if (!collectionType.IsArray) return list;
            var array = Array.CreateInstance(element, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        // ------------------------------------------------------------------ internals: providing instances

        internal object Provide(Provider p, InjectContext ctx)
        {
            var info = p.Info;
            if (info.Source == BindSource.Instance)
            {
                InjectOnce(info.Instance);
                return info.Instance;
            }
            object key = info.Scope switch
            {
                BindScope.Single => (info.Source, p.Concrete, (object)info.Prefab),
                BindScope.Cached => (info, p.Concrete),
                _ => null,
            };
            if (key != null && _singletons.TryGetValue(key, out var existing)) return existing;

            s_depth++;
            try
            {
                if (s_depth > MaxDepth)
                    throw new ZenjectException($"Circular dependency (resolve depth over {MaxDepth}) while creating '{Describe(p.Concrete)}'.");
                Action<object> register = key == null ? null : o => _singletons[key] = o;
                var args = new ArgList(info.Arguments);
                var createCtx = new InjectContext(this, p.Contract, info.Id) { ObjectType = p.Concrete, ParentContext = ctx };
                object result;
                switch (info.Source)
                {
                    case BindSource.ComponentInNewPrefab:
                        result = ComponentInNewPrefab(info, p.Concrete, args, register);
                        break;
                    case BindSource.NewComponentOnNewGameObject:
                        result = NewComponentOnNewGameObject(p.Concrete, null, args, register, createCtx);
                        break;
                    default:
                        result = Construct(p.Concrete, args, createCtx, register);
                        break;
                }
                foreach (var callback in info.OnInstantiated) callback(ctx ?? createCtx, result);
                return result;
            }
            finally { s_depth--; }
        }

        private object ComponentInNewPrefab(BindInfo info, Type concrete, ArgList args, Action<object> register)
        {
            // AsSingle: one clone per prefab per container, every contract takes its component from it.
            object cloneKey = info.Scope == BindScope.Single ? ("clone", (object)info.Prefab) : null;
            if (cloneKey != null && _singletons.TryGetValue(cloneKey, out var clone))
            {
                var existing = FindComponent((GameObject)clone, concrete)
                    ?? throw new ZenjectException($"The prefab '{info.Prefab.name}' has no '{Describe(concrete)}' component.");
                register?.Invoke(existing);
                return existing;
            }
            var go = InstantiatePrefabCore(info.Prefab, null, false, null, null, concrete, args, out var component, register);
            if (cloneKey != null) _singletons[cloneKey] = go;
            return component;
        }

        private Component NewComponentOnNewGameObject(Type concrete, string name, ArgList args, Action<object> register, InjectContext ctx)
        {
            if (!typeof(Component).IsAssignableFrom(concrete) || concrete.IsAbstract)
                throw new ZenjectException($"FromNewComponentOnNewGameObject: '{Describe(concrete)}' is not a concrete Component type; add To<SomeComponent>().");
            var go = new GameObject(name ?? concrete.Name);
            if (DefaultParent != null) go.transform.SetParent(DefaultParent, false);
            go.SetActive(false);                        // Awake/OnEnable run after injection, as in the real library
            var component = go.AddComponent(concrete);
            register?.Invoke(component);
            InjectMembers(component, args, ctx);
            go.SetActive(true);
            return component;
        }

        private GameObject InstantiatePrefabCore(Object prefab, Transform parent, bool parentGiven, Vector3? position, Quaternion? rotation,
            Type componentType, ArgList args, out object component, Action<object> register)
        {
            var prefabGo = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (prefabGo == null)
                throw new ZenjectException(prefab == null ? "InstantiatePrefab: the prefab is null." : $"InstantiatePrefab: '{prefab.name}' is neither a GameObject nor a Component.");
            if (!parentGiven) parent = DefaultParent;

            // Clone while the prefab is inactive so the clone's Awake/OnEnable run after injection.
            bool wasActive = prefabGo.activeSelf;
            if (wasActive) prefabGo.SetActive(false);
            GameObject clone;
            try
            {
                clone = position.HasValue
                    ? Object.Instantiate((Object)prefabGo, position.Value, rotation ?? Quaternion.identity, parent) as GameObject
                    : parent != null ? Object.Instantiate((Object)prefabGo, parent) as GameObject : Object.Instantiate((Object)prefabGo) as GameObject;
            }
            finally
            {
                if (wasActive) prefabGo.SetActive(true);
            }

            component = null;
            if (componentType != null)
            {
                component = FindComponent(clone, componentType);
                if (component == null)
                {
                    Object.Destroy(clone);
                    throw new ZenjectException($"The prefab '{prefabGo.name}' has no '{Describe(componentType)}' component.");
                }
                register?.Invoke(component);
            }
            foreach (var mb in clone.GetComponentsInChildren<MonoBehaviour>(true))
                InjectMembers(mb, ReferenceEquals(mb, component) ? args : ArgList.Empty, null);
            if (wasActive) clone.SetActive(true);
            return clone;
        }

        private static Component FindComponent(GameObject root, Type type) =>
            root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c));

        /// <summary>Constructor injection, then [Inject] members. register (singletons) runs before members, so member cycles resolve.</summary>
        private object Construct(Type concrete, ArgList args, InjectContext ctx, Action<object> register)
        {
            if (concrete.IsAbstract || concrete.IsInterface)
                throw new ZenjectException($"Cannot create '{Describe(concrete)}': it is abstract or an interface; bind it To<a concrete type>().");
            if (typeof(Component).IsAssignableFrom(concrete))
                throw new ZenjectException($"Cannot 'new' the Component '{Describe(concrete)}': use FromNewComponentOnNewGameObject, FromComponentInNewPrefab or InstantiateComponent.");

            object obj;
            if (typeof(ScriptableObject).IsAssignableFrom(concrete))
                obj = ScriptableObject.CreateInstance(concrete);
            else
            {
                var ctor = PickConstructor(concrete);
                if (ctor == null)
                {
                    if (!concrete.IsValueType) throw new ZenjectException($"'{Describe(concrete)}' has no constructor to call.");
                    obj = Activator.CreateInstance(concrete);
                }
                else
                {
                    var stack = s_constructing ??= new List<(DiContainer, Type)>();
                    if (stack.Contains((this, concrete)))
                    {
                        var chain = string.Join(" -> ", stack.Select(s => Describe(s.Item2)).Append(Describe(concrete)));
                        stack.Clear();
                        throw new ZenjectException($"Circular dependency through constructors: {chain}");
                    }
                    stack.Add((this, concrete));
                    object[] values;
                    try
                    {
                        values = ctor.GetParameters().Select(p =>
                        {
                            var attr = p.GetCustomAttribute<InjectAttributeBase>();
                            return ResolveMember(p.ParameterType, attr?.Id, (attr?.Optional ?? false) || p.HasDefaultValue,
                                p.HasDefaultValue ? p.DefaultValue : null, ctx, null, args, concrete, null, p.Name);
                        }).ToArray();
                    }
                    finally
                    {
                        if (stack.Count > 0) stack.RemoveAt(stack.Count - 1);
                    }
                    obj = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
                }
            }
            register?.Invoke(obj);
            InjectMembers(obj, args, ctx);
            return obj;
        }

        private static ConstructorInfo PickConstructor(Type type)
        {
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false));
            if (marked != null) return marked;
            var pool = all.Where(c => c.IsPublic).ToArray();
            if (pool.Length == 0) pool = all;
            return pool.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
        }

        // ------------------------------------------------------------------ internals: member injection

        internal sealed class InjectMember
        {
            public FieldInfo Field;
            public PropertyInfo Property;
            public MethodInfo Method;
            public InjectAttributeBase Attribute;
        }

        internal void InjectOnce(object obj)
        {
            if (obj == null || obj.GetType().IsValueType || s_injected.TryGetValue(obj, out _)) return;
            InjectMembers(obj, ArgList.Empty, null);
        }

        internal static bool WasInjected(object obj) => obj != null && s_injected.TryGetValue(obj, out _);

        private void InjectMembers(object obj, ArgList args, InjectContext parent)
        {
            if (!obj.GetType().IsValueType) s_injected.AddOrUpdate(obj, null);
            var type = obj.GetType();
            foreach (var m in GetMembers(type))
            {
                var a = m.Attribute;
                if (m.Method != null)
                {
                    var values = m.Method.GetParameters().Select(p =>
                    {
                        var pa = p.GetCustomAttribute<InjectAttributeBase>();
                        return ResolveMember(p.ParameterType, pa?.Id, (pa?.Optional ?? false) || p.HasDefaultValue,
                            p.HasDefaultValue ? p.DefaultValue : null, parent, m, args, type, obj, m.Method.Name + "(" + p.Name + ")");
                    }).ToArray();
                    m.Method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, values, null);
                }
                else if (m.Field != null)
                    m.Field.SetValue(obj, ResolveMember(m.Field.FieldType, a.Id, a.Optional, null, parent, m, args, type, obj, m.Field.Name));
                else
                {
                    var value = ResolveMember(m.Property.PropertyType, a.Id, a.Optional, null, parent, m, args, type, obj, m.Property.Name);
                    if (m.Property.SetMethod != null) m.Property.SetValue(obj, value);
                    else
                    {
                        var backing = m.Property.DeclaringType.GetField($"<{m.Property.Name}>k__BackingField",
                            BindingFlags.Instance | BindingFlags.NonPublic)
                            ?? throw new ZenjectException($"[Inject] property '{type.Name}.{m.Property.Name}' has no setter.");
                        backing.SetValue(obj, value);
                    }
                }
            }
        }

        /// <summary>[Inject]/[InjectOptional] fields and properties (base classes first), then [Inject] methods (base classes first).</summary>
        private static InjectMember[] GetMembers(Type type)
        {
            lock (s_members)
            {
                if (s_members.TryGetValue(type, out var cached)) return cached;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var members = new List<InjectMember>();
                var methods = new List<InjectMember>();
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(flags))
                        if (f.GetCustomAttribute<InjectAttributeBase>() is InjectAttributeBase fa)
                            members.Add(new InjectMember { Field = f, Attribute = fa });
                    foreach (var p in t.GetProperties(flags))
                        if (p.GetCustomAttribute<InjectAttributeBase>() is InjectAttributeBase pa)
                            members.Add(new InjectMember { Property = p, Attribute = pa });
                    foreach (var m in t.GetMethods(flags))
                        if (m.GetCustomAttribute<InjectAttribute>(false) is InjectAttribute ma)
                        {
                            // An override of an [Inject] method replaces the base one (virtual dispatch would call it twice).
                            var root = m.GetBaseDefinition();
                            methods.RemoveAll(x => x.Method.GetBaseDefinition() == root);
                            methods.Add(new InjectMember { Method = m, Attribute = ma });
                        }
                }
                members.AddRange(methods);
                return s_members[type] = members.ToArray();
            }
        }

        internal static string Describe(Type t)
        {
            if (t == null) return "null";
            if (t.IsArray) return Describe(t.GetElementType()) + "[]";
            if (!t.IsGenericType) return t.Name;
            var name = t.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            return name + "<" + string.Join(", ", t.GetGenericArguments().Select(Describe)) + ">";
        }
    }

    /// <summary>Extra arguments (WithArguments / Instantiate args): each is used once, matched by type.</summary>
    internal sealed class ArgList
    {
        public static ArgList Empty => new ArgList(null);

        private readonly object[] _values;
        private readonly bool[] _used;

        public ArgList(IReadOnlyList<object> values)
        {
            _values = values?.ToArray() ?? Array.Empty<object>();
            _used = new bool[_values.Length];
        }

        public bool TryTake(Type type, out object value)
        {
            for (int i = 0; i < _values.Length; i++)
                if (!_used[i] && _values[i] != null && type.IsInstanceOfType(_values[i]))
                {
                    _used[i] = true;
                    value = _values[i];
                    return true;
                }
            value = null;
            return false;
        }

        /// <summary>A null argument stands for any reference-type member nothing else could fill.</summary>
        public bool TryTakeNull(Type type)
        {
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return false;
            for (int i = 0; i < _values.Length; i++)
                if (!_used[i] && _values[i] == null)
                {
                    _used[i] = true;
                    return true;
                }
            return false;
        }
    }
}

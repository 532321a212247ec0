// Stand-in for Zenject: binding records and the fluent binder chain (To/From*/As*/WithArguments/NonLazy...). Not the real library.
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal enum BindScope { Unset, Transient, Single, Cached }

    internal enum BindSource { New, Instance, ComponentInNewPrefab, NewComponentOnNewGameObject }

    /// <summary>What one Bind statement says. Each (contract, concrete) pair is one provider.</summary>
    internal sealed class BindInfo
    {
        public BindInfo(DiContainer container, IEnumerable<Type> contracts)
        {
            Container = container;
            Contracts.AddRange(contracts);
        }

        public readonly DiContainer Container;
        public readonly List<Type> Contracts = new List<Type>();
        public List<Type> ConcreteTypes;          // null: each contract is its own concrete type
        public object Id;
        public BindSource Source = BindSource.New;
        public object Instance;
        public UnityEngine.Object Prefab;
        public BindScope Scope = BindScope.Unset;
        public readonly List<object> Arguments = new List<object>();
        public readonly List<Action<InjectContext, object>> OnInstantiated = new List<Action<InjectContext, object>>();
        public bool NonLazy;

        public IEnumerable<Provider> Providers()
        {
            foreach (var contract in Contracts)
            {
                if (ConcreteTypes == null || Source == BindSource.Instance)
                    yield return new Provider(this, contract, contract);
                else
                    foreach (var concrete in ConcreteTypes)
                        yield return new Provider(this, contract, concrete);
            }
        }
    }

    internal readonly struct Provider
    {
        public Provider(BindInfo info, Type contract, Type concrete)
        {
            Info = info;
            Contract = contract;
            Concrete = concrete;
        }

        public readonly BindInfo Info;
        public readonly Type Contract;
        public readonly Type Concrete;
    }

    /// <summary>
    /// The binder every Bind* call returns. One class carries the whole chain, so every order the
    /// real library allows (and a few more) compiles: Bind&lt;A&gt;().To&lt;B&gt;().FromNew().AsSingle().WithArguments(x).NonLazy().
    /// </summary>
    public class ConcreteIdBinder
    {
        internal readonly BindInfo Info;

        internal ConcreteIdBinder(BindInfo info) { Info = info; }

        public ConcreteIdBinder WithId(object identifier)
        {
            Info.Id = identifier;
            return this;
        }

        public ConcreteIdBinder To<TConcrete>() => To(typeof(TConcrete));

        public ConcreteIdBinder To(params Type[] concreteTypes)
        {
            if (concreteTypes == null || concreteTypes.Length == 0)
                throw new ZenjectException("To() needs at least one concrete type.");
            foreach (var concrete in concreteTypes)
                foreach (var contract in Info.Contracts)
                    if (!contract.IsAssignableFrom(concrete))
                        throw new ZenjectException($"Cannot bind '{DiContainer.Describe(contract)}' to '{DiContainer.Describe(concrete)}': it does not derive from or implement it.");
            Info.ConcreteTypes = new List<Type>(concreteTypes);
            return this;
        }

        public ConcreteIdBinder ToSelf()
        {
            Info.ConcreteTypes = null;
            return this;
        }

        public ConcreteIdBinder FromNew()
        {
            Info.Source = BindSource.New;
            return this;
        }

        public ConcreteIdBinder FromInstance(object instance)
        {
            if (instance != null)
                foreach (var contract in Info.Contracts)
                    if (!contract.IsInstanceOfType(instance))
                        throw new ZenjectException($"FromInstance: an instance of '{DiContainer.Describe(instance.GetType())}' is not a '{DiContainer.Describe(contract)}'.");
            Info.Source = BindSource.Instance;
            Info.Instance = instance;
            return this;
        }

        /// <summary>Clones the prefab (a GameObject or any of its components) and uses the component of the concrete type found in the clone.</summary>
        public ConcreteIdBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            if ((object)prefab == null)
                throw new ZenjectException($"FromComponentInNewPrefab: the prefab for '{DescribeContracts()}' is null.");
            Info.Source = BindSource.ComponentInNewPrefab;
            Info.Prefab = prefab;
            return this;
        }

        public ConcreteIdBinder FromNewComponentOnNewGameObject()
        {
            Info.Source = BindSource.NewComponentOnNewGameObject;
            return this;
        }

        public ConcreteIdBinder AsSingle() { Info.Scope = BindScope.Single; return this; }

        public ConcreteIdBinder AsTransient() { Info.Scope = BindScope.Transient; return this; }

        public ConcreteIdBinder AsCached() { Info.Scope = BindScope.Cached; return this; }

        /// <summary>Values handed to the constructor / [Inject] members by type before the container is asked.</summary>
        public ConcreteIdBinder WithArguments(params object[] arguments)
        {
            // A null passed here is kept and can later fill one reference-type or nullable member.
            // Zenject instead rejects a null value in an untyped argument list, because it cannot
            // tell the null's type.
            if (arguments == null) Info.Arguments.Add(null);
            else Info.Arguments.AddRange(arguments);
            return this;
        }

        public ConcreteIdBinder OnInstantiated<T>(Action<InjectContext, T> callback)
        {
            if (callback != null)
                Info.OnInstantiated.Add((ctx, obj) => callback(ctx, (T)obj));
            return this;
        }

        public ConcreteIdBinder NonLazy() { Info.NonLazy = true; return this; }

        public ConcreteIdBinder Lazy() { Info.NonLazy = false; return this; }

        private string DescribeContracts() => string.Join(", ", Info.Contracts.ConvertAll(DiContainer.Describe));
    }
}

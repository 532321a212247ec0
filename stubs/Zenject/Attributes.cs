// Stand-in for Zenject: inject attributes, InjectContext, ZenjectException and the lifecycle interfaces. Not the real library.
using System;

namespace Zenject
{
    /// <summary>Common part of [Inject] and [InjectOptional]: an optional binding id and optionality.</summary>
    public abstract class InjectAttributeBase : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>Marks a constructor, field, property, method or parameter for injection.</summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter
                    | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class InjectAttribute : InjectAttributeBase
    {
    }

    /// <summary>Like [Inject], but a missing binding yields null / default instead of an error.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    /// <summary>Raised for missing, ambiguous or circular dependencies and bad bindings.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Describes one value being injected: what is asked for and for whom.</summary>
    public class InjectContext
    {
        public InjectContext() { }

        public InjectContext(DiContainer container, Type memberType, object identifier = null, bool optional = false)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }

        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public string MemberName { get; set; }
        public object Identifier { get; set; }
        public bool Optional { get; set; }
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }
        public InjectContext ParentContext { get; set; }

        public override string ToString() =>
            (MemberType?.Name ?? "?") + (Identifier != null ? " (id " + Identifier + ")" : "")
            + (ObjectType != null ? " for " + ObjectType.Name : "");
    }

    /// <summary>Initialize() runs once after the context's container is built, in binding order.</summary>
    public interface IInitializable { void Initialize(); }

    /// <summary>Tick() runs every frame (after MonoBehaviour.Update).</summary>
    public interface ITickable { void Tick(); }

    /// <summary>FixedTick() runs every fixed step (after MonoBehaviour.FixedUpdate).</summary>
    public interface IFixedTickable { void FixedTick(); }

    /// <summary>LateTick() runs every frame after LateUpdate.</summary>
    public interface ILateTickable { void LateTick(); }
}

/*
 * Each factory owns a single registry created with the factory. The two-parameter form stores the
 * concrete type but exposes it through an interface type.
 */
namespace LORNEREX.Runtime.Infrastructure.Services
{
    public abstract class FactoryBase<TRegistry> where TRegistry : class, IRegistry, new()
    {
        public TRegistry Registry { get; } = new();
    }
    
    public abstract class FactoryBase<TIRegistry, TRegistry> 
        where TRegistry : class, IRegistry, TIRegistry, new()
    {
        public TIRegistry Registry { get; } = new TRegistry();
    }
}

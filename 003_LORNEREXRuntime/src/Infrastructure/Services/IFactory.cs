/*
 * Base factory exposing a registry; because TRegistry is covariant, IFactory<BearRegistry>
 * converts to IFactory<IRegistry>.
 */
namespace LORNEREX.Runtime.Infrastructure.Services
{
    public interface IFactory<out TRegistry> where TRegistry : class, IRegistry
    {
        TRegistry Registry { get; }
    }
}

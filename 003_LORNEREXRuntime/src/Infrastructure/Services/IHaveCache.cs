/*
 * A single CleanUp method for objects that hold cached state.
 */
namespace LORNEREX.Runtime.Infrastructure.Services
{
    public interface IHaveCache 
    {
        void CleanUp();
    }
}

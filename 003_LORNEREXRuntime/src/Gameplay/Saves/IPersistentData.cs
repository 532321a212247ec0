/*
 * Contract for saved data items, each identified by a string Name.
 */
namespace LORNEREX.Runtime.Gameplay.Saves
{
    public interface IPersistentData
    {
        string Name { get; }
    }
}

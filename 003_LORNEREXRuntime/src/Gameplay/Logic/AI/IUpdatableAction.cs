/*
 * Contract with a single method for an action that is run through Execute.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public interface IUpdatableAction
    {
        void Execute();
    }
}

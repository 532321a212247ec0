/*
 * Gives IUpdatableAction an Execute that does nothing, for callers needing a no-op.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class NoneAction : IUpdatableAction
    {
        public void Execute()
        {
            // do nothing
        }
    }
}

/*
 * A condition that raises Happened, along with a CleanUp call.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition
{
    public interface ICondition
    {
        event Action Happened;

        void CleanUp();
    }
}

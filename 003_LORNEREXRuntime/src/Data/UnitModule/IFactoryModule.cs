/*
 * Creates a state-machine Module for the player unit it is given.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem;

namespace LORNEREX.Runtime.Data.UnitModule
{
    public interface IFactoryModule
    {
        Module Create(PlayerUnit playerUnit);
    }
}

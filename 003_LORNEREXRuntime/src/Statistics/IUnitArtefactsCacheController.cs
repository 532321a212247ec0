/*
 * Saves a robot's behaviour for a unit type, returning a string, and separately cleans up cache
 * entries it treats as obsolete.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.Statistics
{
    public interface IUnitArtefactsCacheController
    {
        string SaveUnitBehaviour(PlayerUnitType unitType, Robot robot);
        void CleanupObsoleteCache();
    }
}

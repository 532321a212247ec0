/*
 * Saves a robot's behaviour for a unit type as a string, and loads it back as HsmData from a
 * PlayerUnitInfo.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.Unit;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public interface IFieldUnitBehaviourSaver 
    {
        string SaveUnitBehaviour(Robot robot, PlayerUnitType type);
        HsmData Load(PlayerUnitInfo info);
    }
}

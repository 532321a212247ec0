/*
 * Context for a robot's behaviour: its owning unit and position, all player and enemy units, and
 * settable target and temporary unit slots.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public interface IRobotVariables
    {
        CharacterBase TargetUnit { get; set; }
        Enemy TempEnemyUnit { get; set; }
        PlayerUnit TempPlayerUnit { get; set; }

        IReadOnlyList<PlayerUnit> PlayerUnits { get; }
        IReadOnlyList<Enemy> EnemyUnits { get; }

        Vector3 CurrentPosition { get; }
        PlayerUnit Owner { get; }
    }
}

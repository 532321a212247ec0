/*
 * Defines the navigation module and its inspector-set distances. Create first finds the scene's
 * LevelGrid to get its min and max points. It then builds ten commands around one TargetCoordinate
 * and the unit's PlayerMovement: four SetCoordinate commands, MoveToCoordinate (which receives the
 * grid points), ResetTargetCoordinate, three target and base movement commands, and FeetStop.
 * These go into CommandsArray and into a FeetModule that also receives the same PlayerMovement and
 * TargetCoordinate.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Feet;
using UnityEngine;
using Module = LORNEREX.Runtime.StateMachine.ModuleSystem.Module;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(FeetModuleData), menuName = "Dev/Modules/" + nameof(FeetModuleData))]
    public class FeetModuleData : ModuleData
    {
        [Tooltip("Дистанция на которую отходит от цели")]
        [SerializeField] private float _distanceFromTarget;
        [Tooltip("Минимальная дистанция до базы")]
        [SerializeField] private float _distanceToBase;
        [Tooltip("Минимальная дистанция до цели")]
        [SerializeField] private float _distanceToTarget;
        
        public override string Name => "Navigation";
        public override IReadOnlyList<string> Variables =>
            new[] { "Navigation.LastMoveDistance", "Navigation.Speed"};
        public override IReadOnlyList<string> Events =>
            new[] { "Navigation.MoveCompleted", "Navigation.ObstacleCollision" };
        
        public override Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var playerMovement = playerUnit.PlayerMovement;
            var targetCoordinate = new TargetCoordinate();

            // FindObjectOfType scans the loaded scenes on every Create call. With no LevelGrid
            // present it returns null, and the GetMinMaxPoints call then throws
            // NullReferenceException.
            var (min, max) = Object.FindObjectOfType<LevelGrid>().GetMinMaxPoints();
            
            // The four SetCoordinate commands differ only in their direction and command name.
            // Vector3.forward, back, right and left are unit steps along +Z, -Z, +X and -X.
            CommandsArray = new ICommand[]
            {
                new SetCoordinate(Vector3.forward, "SetCoordinateUp",targetCoordinate),
                new SetCoordinate(Vector3.back, "SetCoordinateDown",targetCoordinate),
                new SetCoordinate(Vector3.right, "SetCoordinateRight",targetCoordinate),
                new SetCoordinate(Vector3.left, "SetCoordinateLeft",targetCoordinate),
                new MoveToCoordinate(targetCoordinate, playerMovement, playerUnit.Robot.EventBus, min, max),
                new ResetTargetCoordinate(targetCoordinate, playerMovement),
                new MoveToTarget(playerUnit.Robot, playerMovement, _distanceToTarget,playerUnit.Robot.EventBus),
                new MoveFromTarget(playerUnit.Robot, playerMovement, _distanceFromTarget, playerUnit.Robot.EventBus),
                new MoveToBase(playerUnit.Robot.PlayerBase, playerMovement, _distanceToBase, playerUnit.Robot.EventBus),
                new FeetStop(playerMovement),
            };
            
            // Stored above in CommandsArray, so Commands on the asset lists the last unit's ten
            // commands.
            return new FeetModule(CommandsArray, playerMovement, targetCoordinate);
        }
    }
}

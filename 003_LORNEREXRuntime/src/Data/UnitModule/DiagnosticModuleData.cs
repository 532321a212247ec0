/*
 * Defines the self-diagnostics module, which publishes integrity variables and a damage event.
 * Create builds a DiagnosticModule from the unit's Health and its robot's event bus.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Timer;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
     [CreateAssetMenu(fileName = nameof(DiagnosticModuleData), menuName = "Dev/Modules/" + nameof(DiagnosticModuleData))]
    public class DiagnosticModuleData : ModuleData
    {
        public override string Name => "SelfDiagnostics";
        public override IReadOnlyList<string> Variables => 
            new[] { "SelfDiagnostics.IntegrityPercentage", "SelfDiagnostics.Integrity" };
        public override IReadOnlyList<string> Events =>
            new [] {"SelfDiagnostics.DamageReceived"};
        
        /// <summary>
        /// No commands are created here, so Commands stays the empty array from the ModuleData
        /// constructor.
        /// </summary>
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var diagnosticModule = new DiagnosticModule(playerUnit.Health, playerUnit.Robot.EventBus);
            return diagnosticModule;
        }
    }
}

/*
 * Command named "StartOnTarget" that aims the smoke ability at the shared target and activates it,
 * finishing at once since IsDone is always true.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Smoke
{
    public class AttackTarget: ICommand
    {
        private readonly SmokeUnitAbility _ability;
        private readonly IRobotVariables _variables;
        private readonly Transform _unit;

        public string Name => "StartOnTarget";
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; } = true;

        public AttackTarget(SmokeUnitAbility ability, IRobotVariables variables, Transform unit)
        {
            _unit = unit;
            _ability = ability;
            _variables = variables;
        }
        
        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string parameter)
        {
            // With no target or a dead one the command does nothing, yet still counts as done, so
            // the module proceeds to its next queued command.
            if (_variables.TargetUnit == null || _variables.TargetUnit.Death.IsDead)
            {
                return;
            }
            _ability.SetTarget(_variables.TargetUnit.transform);
            _ability.TryProgramActivate();
        }
    }
}

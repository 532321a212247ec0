using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Repair
{
    /// <summary>
    /// Aims the repair at the robot's target and starts it if available. With no target, a dead
    /// one or an enemy it silently does nothing; finishes at once.
    /// </summary>
    public class RepairTargetAlly : ICommand
    {
        private readonly RepairUnitAbility _ability;
        private readonly IRobotVariables _variables;

        public string Name => CommandNames.Repair.Ally;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public RepairTargetAlly(RepairUnitAbility ability, IRobotVariables variables)
        {
            _ability = ability;
            _variables = variables;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            if (!(_variables.TargetUnit is PlayerUnit ally) || ally.Death.IsDead
                || !(ally.Health is PlayerUnitHealth health))
            {
                return;
            }

            _ability.SetTarget(health);
            _ability.TryProgramActivate();
        }
    }
}

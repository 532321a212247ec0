using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Repair
{
    /// <summary>
    /// Aims the repair at the robot itself and starts it if available; finishes at once.
    /// </summary>
    public class RepairSelf : ICommand
    {
        private readonly RepairUnitAbility _ability;

        public string Name => CommandNames.Repair.Self;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public RepairSelf(RepairUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _ability.SetTargetSelf();
            _ability.TryProgramActivate();
        }
    }
}

/*
 * Wraps the repair ability's Stop as a command with no parameter: OnStart makes that single call
 * and needs nothing from OnUpdate, which stays empty.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Repair
{
    /// <summary>
    /// Ends a running repair early, which starts its reload, and finishes at once.
    /// </summary>
    public class Stop : ICommand
    {
        private readonly RepairUnitAbility _ability;

        public string Name => CommandNames.Repair.Stop;
        public EParameterType ParameterType => EParameterType.None;
        /// <summary>
        /// IsDone is true even before OnStart runs, so this command never reports itself as in
        /// progress.
        /// </summary>
        public bool IsDone => true;

        public Stop(RepairUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _ability.Stop();
        }
    }
}

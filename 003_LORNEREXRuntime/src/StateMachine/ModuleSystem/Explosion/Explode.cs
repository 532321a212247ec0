using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Explosion
{
    /// <summary>
    /// Starts the detonation if available; the unit blows up when the activation delay ends.
    /// Finishes at once.
    /// </summary>
    public class Explode : ICommand
    {
        private readonly ExplosionUnitAbility _ability;

        public string Name => CommandNames.Detonation.Activate;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public Explode(ExplosionUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _ability.TryProgramActivate();
        }
    }
}

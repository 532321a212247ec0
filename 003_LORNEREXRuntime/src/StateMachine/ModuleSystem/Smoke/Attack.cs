/*
 * Command named "Start" that fires the smoke ability once with no target set here; because IsDone
 * is always true, Module treats it as finished right after OnStart and moves on.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Smoke
{
    public class Attack : ICommand
    {
        private readonly SmokeUnitAbility _ability;
        private readonly Transform _unit;

        public string Name => "Start";
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; } = true;

        public Attack(SmokeUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string parameter)
        {
            _ability.TryProgramActivate();
        }
    }
}

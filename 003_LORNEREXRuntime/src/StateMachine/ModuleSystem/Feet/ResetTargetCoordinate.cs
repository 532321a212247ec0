/*
 * Clears the two pieces of navigation state that other commands build up. One is the
 * TargetCoordinate offset that SetCoordinate adds to. The other is the traveled path that
 * FeetModule reports as LastMoveDistance.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Drops the coordinate built up so far and the distance of the last move; finishes at once.
    /// </summary>
    public class ResetTargetCoordinate : ICommand
    {
        private readonly TargetCoordinate _targetCoordinate;
        private readonly PlayerMovement _movement;

        public string Name => CommandNames.Navigation.ResetCoordinate;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public ResetTargetCoordinate(TargetCoordinate targetCoordinate, PlayerMovement movement)
        {
            _targetCoordinate = targetCoordinate;
            _movement = movement;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _targetCoordinate.Reset();
            // No stop is requested here, unlike FeetModule.Stop, which also halts movement.
            _movement.ResetTraveledPath();
        }
    }
}

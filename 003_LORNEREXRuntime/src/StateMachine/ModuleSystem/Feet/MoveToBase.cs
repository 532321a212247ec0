/*
 * Drives the unit toward the player base through MovementCommand.Step on each update. It finishes
 * with MoveCompleted once the flat distance falls to the configured stop radius.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Walks towards the player's base until it is within the given distance (Unity units).
    /// </summary>
    public class MoveToBase : MovementCommand
    {
        private readonly PlayerBase _playerBase;
        private readonly float _distance;

        public MoveToBase(PlayerBase playerBase, PlayerMovement movement, float distance, LocalEventBus eventBus)
            : base(CommandNames.Navigation.MoveToBase, movement, eventBus)
        {
            _playerBase = playerBase;
            _distance = distance;
        }

        public override void OnUpdate(float deltaTime)
        {
            var basePosition = _playerBase.transform.position;
            float distance = FlatDistance(Movement.CurrentPosition, basePosition);
            // This is checked before stepping, so a unit already inside the radius finishes on its
            // first update without moving.
            if (distance <= _distance)
            {
                Finish(EventName.Navigation.MoveCompleted);
                return;
            }

            // Remaining is the gap to the radius edge, not to the base. At 10 away with a distance
            // of 2, the step is capped at 8.
            Step(basePosition, false, distance - _distance, deltaTime);
        }
    }
}

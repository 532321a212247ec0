/*
 * Turns the offset gathered in TargetCoordinate into a fixed, bounded destination when the move
 * begins. It then steps toward that destination each update until it is within
 * CharacterMovementBase.ReachedDistanceEpsilon.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Walks to the unit's position plus the target coordinate, kept inside the level grid, and
    /// uses the coordinate up.
    /// </summary>
    public class MoveToCoordinate : MovementCommand
    {
        private readonly TargetCoordinate _targetCoordinate;
        private readonly Vector3 _min;
        private readonly Vector3 _max;
        /// <summary>
        /// Fixed in Begin, so SetCoordinate calls made during a running move do not redirect it.
        /// </summary>
        private Vector3 _destination;

        public MoveToCoordinate(TargetCoordinate targetCoordinate, PlayerMovement movement, LocalEventBus eventBus,
            Vector3 min, Vector3 max) : base(CommandNames.Navigation.MoveToCoordinate, movement, eventBus)
        {
            _targetCoordinate = targetCoordinate;
            _min = min;
            _max = max;
        }

        protected override void Begin()
        {
            Vector3 destination = Movement.CurrentPosition + _targetCoordinate.Offset;
            // Only x and z are clamped, and y is ignored by FlatDistance. Example: at x=8 with an
            // offset of 5 and a max.x of 10, the destination x is 10.
            destination.x = Mathf.Clamp(destination.x, _min.x, _max.x);
            destination.z = Mathf.Clamp(destination.z, _min.z, _max.z);
            _destination = destination;
            // Clearing here means the next MoveToCoordinate starts from a zero offset unless new
            // SetCoordinate calls add to it.
            _targetCoordinate.Reset();
        }

        public override void OnUpdate(float deltaTime)
        {
            float distance = FlatDistance(Movement.CurrentPosition, _destination);
            if (distance <= CharacterMovementBase.ReachedDistanceEpsilon)
            {
                Finish(EventName.Navigation.MoveCompleted);
                return;
            }

            Step(_destination, false, distance, deltaTime);
        }
    }
}

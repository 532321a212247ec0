using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Backs away from the robot's target until it is at least the given distance (Unity units)
    /// away. Ends without an event when the target is gone or dead.
    /// </summary>
    public class MoveFromTarget : MovementCommand
    {
        private readonly IRobotVariables _variables;
        private readonly float _distance;

        public MoveFromTarget(IRobotVariables variables, PlayerMovement movement, float distance, LocalEventBus eventBus)
            : base(CommandNames.Navigation.MoveFromTarget, movement, eventBus)
        {
            _variables = variables;
            _distance = distance;
        }

        public override void OnUpdate(float deltaTime)
        {
            var target = _variables.TargetUnit;
            if (!IsAlive(target))
            {
                Finish(null);
                return;
            }

            float distance = FlatDistance(Movement.CurrentPosition, target.transform.position);
            if (distance >= _distance)
            {
                Finish(EventName.Navigation.MoveCompleted);
                return;
            }

            Step(target.transform.position, true, _distance - distance, deltaTime);
        }
    }
}

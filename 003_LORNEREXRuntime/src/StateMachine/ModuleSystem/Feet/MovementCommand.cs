using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// A move that steps the unit over the ground every update until its goal is met. The distance
    /// walked restarts at each move (Navigation.LastMoveDistance); reaching the goal raises
    /// Navigation.MoveCompleted, being blocked Navigation.ObstacleCollision.
    /// </summary>
    public abstract class MovementCommand : ICommand
    {
        protected readonly PlayerMovement Movement;
        private readonly LocalEventBus _eventBus;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; } = true;

        protected MovementCommand(string name, PlayerMovement movement, LocalEventBus eventBus)
        {
            Name = name;
            Movement = movement;
            _eventBus = eventBus;
        }

        public void OnStart(string directionParameter)
        {
            IsDone = false;
            Movement.ResetTraveledPath();
            Begin();
        }

        public abstract void OnUpdate(float deltaTime);

        protected virtual void Begin()
        {
        }

        /// <summary>
        /// Moves along the ground towards point, or away from it, by at most remaining.
        /// </summary>
        protected void Step(Vector3 point, bool away, float remaining, float deltaTime)
        {
            Vector3 direction = Flat(away ? Movement.CurrentPosition - point : point - Movement.CurrentPosition);
            if (direction == Vector3.zero)
                direction = Movement.transform.forward;

            direction = direction.normalized;
            float step = Movement.Speed * deltaTime;
            // The last step is shortened so the unit stops on the goal instead of overshooting it.
            float scale = step > remaining && step > 0 ? remaining / step : 1f;

            Movement.Rotate(direction);
            if (!Movement.Move(direction * scale, deltaTime))
            {
                Finish(EventName.Navigation.ObstacleCollision);
            }
        }

        protected void Finish(string eventName)
        {
            IsDone = true;
            Movement.Stop();

            if (eventName != null)
                _eventBus.InvokeEvent(eventName);
        }

        protected static float FlatDistance(Vector3 from, Vector3 to)
        {
            return Flat(to - from).magnitude;
        }

        private static Vector3 Flat(Vector3 vector)
        {
            return new Vector3(vector.x, 0, vector.z);
        }

        protected static bool IsAlive(CharacterBase unit)
        {
            return unit != null && !unit.Death.IsDead;
        }
    }
}

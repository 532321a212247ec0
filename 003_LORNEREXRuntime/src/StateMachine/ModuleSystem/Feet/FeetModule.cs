using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Runs the movement commands and reports, in game units, the distance walked by the last move
    /// and the unit's speed.
    /// </summary>
    public class FeetModule : Module, IVariableStorage
    {
        private readonly PlayerMovement _movement;
        private readonly TargetCoordinate _targetCoordinate;

        public FeetModule(ICommand[] commands, PlayerMovement movement, TargetCoordinate targetCoordinate)
            : base(ModuleNames.Navigation, commands)
        {
            _movement = movement;
            _targetCoordinate = targetCoordinate;
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case VariableNames.Navigation.LastMoveDistance:
                    value = SizeConvertor.ConvertUnitySizeToGame(_movement.TraveledPath);
                    return true;

                case VariableNames.Navigation.Speed:
                    value = SizeConvertor.ConvertUnitySizeToGame(_movement.Speed);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A stopped robot stands still and forgets the coordinate it was building.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            _movement.Stop();
            _targetCoordinate.Reset();
        }
    }
}

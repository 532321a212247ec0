namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Adds the typed-in distance in game units along one world direction to the target
    /// coordinate; finishes at once.
    /// </summary>
    public class SetCoordinate : ICommand
    {
        private readonly UnityEngine.Vector3 _direction;
        private readonly TargetCoordinate _targetCoordinate;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.Int;
        public bool IsDone => true;

        public SetCoordinate(UnityEngine.Vector3 direction, string name, TargetCoordinate targetCoordinate)
        {
            _direction = direction;
            Name = name;
            _targetCoordinate = targetCoordinate;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            float distance = SizeConvertor.ConvertGameSizeToUnity(ParseParametersHelper.ParseFloatParameter(directionParameter));
            _targetCoordinate.Add(_direction * distance);
        }
    }
}

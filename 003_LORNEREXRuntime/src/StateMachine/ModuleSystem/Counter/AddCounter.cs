using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Counter
{
    /// <summary>
    /// Raises Counter.Value by the typed-in amount, by 1 when none is given, and finishes at once.
    /// </summary>
    public class AddCounter : VariableCommand
    {
        public override EParameterType ParameterType => EParameterType.Int;

        public AddCounter()
        {
            Name = CommandNames.Counter.Add;
        }

        public override void OnUpdate(float deltaTime)
        {
        }

        public override void OnStart(string directionParameter)
        {
            IsDone = true;
            float amount = string.IsNullOrWhiteSpace(directionParameter) ? 1 : ParseParametersHelper.ParseFloatParameter(directionParameter);
            Variables.SetValue(VariableNames.Counter.Value, GetValue(VariableNames.Counter.Value) + amount);
        }
    }
}

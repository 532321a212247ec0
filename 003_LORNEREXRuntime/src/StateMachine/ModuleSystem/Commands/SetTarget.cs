/*
 * A variable command with an integer parameter type that finishes at once. OnStart marks it done
 * without reading its parameter, so OnUpdate has no work left.
 */
using LORNEREX.Runtime.StateMachine.ModuleSystem.Counter;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Commands
{
    public class SetTarget : VariableCommand
    {
        public override EParameterType ParameterType => EParameterType.Int;
        
        public SetTarget()
        {
            Name = "задать_цель";
        }

        public override void OnUpdate(float deltaTime)
        {
        }

        public override void OnStart(string directionParameter)
        {
            IsDone = true;
        }
    }
}

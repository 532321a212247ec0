/*
 * Command named "Reset" that clears the shared TargetUnit and finishes at once; afterwards target
 * readings return 0 and a running Weapon AttackTarget ends on its next update.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.TargetAnalyse
{
    public class ResetTarget : ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        private readonly IRobotVariables _robotVariables;

        public ResetTarget(IRobotVariables robotVariables)
        {
            Name = "Reset";
            _robotVariables = robotVariables;
        }
        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _robotVariables.TargetUnit = null;
        }
    }
}

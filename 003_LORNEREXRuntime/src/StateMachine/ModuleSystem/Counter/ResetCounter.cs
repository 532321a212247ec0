/*
 * Clears the shared counter through the Variables store inherited from VariableCommand, so later
 * reads of Counter.Value by other counter commands start from zero.
 */
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Counter
{
    /// <summary>
    /// Sets Counter.Value back to 0 and finishes at once.
    /// </summary>
    public class ResetCounter : VariableCommand
    {
        /// <summary>
        /// No parameter is read, so any text handed to OnStart is ignored.
        /// </summary>
        public override EParameterType ParameterType => EParameterType.None;

        public ResetCounter()
        {
            Name = CommandNames.Counter.Reset;
        }

        public override void OnUpdate(float deltaTime)
        {
        }

        public override void OnStart(string directionParameter)
        {
            // IsDone is set before the write, so the command counts as complete as soon as OnStart
            // returns.
            IsDone = true;
            Variables.SetValue(VariableNames.Counter.Value, 0);
        }
    }
}

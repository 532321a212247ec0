namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Counter
{
    /// <summary>
    /// Base of the commands that read and write a module's variables; VariablesModule hands
    /// itself over as Variables when it is built.
    /// </summary>
    public abstract class VariableCommand : ICommand
    {
        public string Name { get; protected set; }
        public bool IsDone { get; protected set; }
        public abstract EParameterType ParameterType { get; }
        public IVariables Variables { get; set; }

        public abstract void OnUpdate(float deltaTime);
        public abstract void OnStart(string directionParameter);

        /// <summary>
        /// A variable that was never written reads as 0.
        /// </summary>
        protected float GetValue(string key)
        {
            return Variables.TryGetValue(key, out float value) ? value : 0;
        }
    }
}

using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Debug
{
    /// <summary>
    /// Writes its typed-in text to the game log and finishes at once.
    /// </summary>
    public class DebugCommand : ICommand
    {
        public string Name => CommandNames.DebugMessage;
        public EParameterType ParameterType => EParameterType.Any;
        public bool IsDone => true;

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            UnityEngine.Debug.Log(directionParameter);
        }
    }
}

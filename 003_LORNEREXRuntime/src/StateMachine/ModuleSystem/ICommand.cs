/*
 * A command with a name and a parameter type. It is started with a parameter string, then updated
 * with delta time, and reports IsDone.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public interface ICommand
    {
        string Name { get; }
        EParameterType ParameterType { get; }

        bool IsDone { get; }

        void OnUpdate(float deltaTime);
        void OnStart(string directionParameter);
    }
}

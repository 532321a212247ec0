namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    /// <summary>
    /// Marks a module's stop command: Module drops the running command and clears its queue
    /// before starting it.
    /// </summary>
    public interface IStopModuleCommand : ICommand
    {
    }
}

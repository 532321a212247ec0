/*
 * Read-only float lookup by string key, in try-get form.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public interface IVariableStorage
    {
        bool TryGetValue(string key, out float value);
    }
}

/*
 * Adds writing and direct dictionary access to the float variable store.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public interface IVariables : IVariableStorage
    {
        void SetValue(string key, float value);
        Dictionary<string, float> Values { get; }
        
    }
}

/*
 * Contract for turning the editor's current graph into HsmData, taking no input.
 */
using LORNEREX.Runtime.StateMachine.Data;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IEditorToHsmConverter
    {
        HsmData Convert();
    }
}

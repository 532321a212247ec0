/*
 * Contract for building the editor graph from the HsmData it is given.
 */
using LORNEREX.Runtime.StateMachine.Data;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IGraphBuilder
    {
        void Build(HsmData hsm);
    }
}

/*
 * Serializes a root State back into HsmData, the reverse of IHsmDataToStateConvertor.
 */
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IStateToHsmDataConvertor
    {
        HsmData Convert(State root);
    }
}

/*
 * Builds a runtime state-machine State from serialized HsmData for the given Robot.
 */
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.Unit;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IHsmDataToStateConvertor
    {
        State Convert(HsmData hsmData, Robot robot);
    }
}

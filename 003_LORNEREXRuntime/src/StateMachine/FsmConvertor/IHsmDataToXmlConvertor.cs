/*
 * Turns HsmData into an XML document, the reverse direction of IXmlToHsmDataConvertor.
 */
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM;
using Newtonsoft.Json.Linq;
using UnityEngine.UIElements;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IHsmDataToXmlConvertor
    {
        System.Xml.Linq.XDocument Convert(HsmData hsmData);
    }
}

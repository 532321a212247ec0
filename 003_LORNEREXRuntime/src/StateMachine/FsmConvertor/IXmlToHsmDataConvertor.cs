/*
 * Parses HsmData either from a GraphML string or from an already loaded XML root element.
 */
using LORNEREX.Runtime.StateMachine.Data;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IXmlToHsmDataConvertor
    {
        HsmData Convert(string graphml);
        HsmData Convert(System.Xml.Linq.XElement root);
    }
}

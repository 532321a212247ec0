/*
 * Holds the element and attribute names shared by the graph readers and writers. Main-format names
 * use the graphml namespace and drawing names use the y namespace, so writing and reading agree.
 */
using System.Xml.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class XmlNames
    {
        private readonly string _rootName = "graphml";
        private readonly string _graphName = "graph";
        private readonly string _stateName = "node";
        private readonly string _labelName = "NodeLabel";
        private readonly string _groupNode = "GroupNode";
        private readonly string _genericNode = "GenericNode";
        private readonly string _edgeName = "edge";
        private readonly string _edgeLabelName = "EdgeLabel";
        private readonly string _data = "data";
        private readonly string _geometry = "Geometry";
        public readonly string StateIdName = "id";
        public readonly string FromNodeName = "source";
        public readonly string ToNodeName = "target";
        /// <summary>
        /// A node is the entry point when its GenericNode has a configuration attribute equal to
        /// EntryPointValue; see IsEnterPoint.
        /// </summary>
        public readonly string EnterPointKey = "configuration";
        public readonly string EntryPointValue = "com.yworks.bpmn.Event.withShadow";

        /// <summary>
        /// Root attribute that holds the entry node position as two numbers separated by a space.
        /// </summary>
        public readonly string EntryNodePosition = "entryPosition";
        
        public readonly XNamespace XmlnsNamespace = "http://graphml.graphdrawing.org/xmlns";
        public readonly XNamespace XmlnsYNamespace = "http://www.yworks.com/xml/graphml";
        public readonly XName XmlnsName = "xmlns";
        /// <summary>
        /// The attribute name that declares the y prefix on an element.
        /// </summary>
        public readonly XName XmlnsYName = XNamespace.Xmlns + "y";
        public readonly XName SchemeName = "SchemeName";
        
        /// <summary>
        /// Each name below joins its namespace with a private local name, so names with the same
        /// text in different namespaces do not match.
        /// </summary>
        public XName RootName => XmlnsNamespace + _rootName;
        public XName GraphName => XmlnsNamespace + _graphName;
        public XName StateName => XmlnsNamespace + _stateName;
        public XName LabelName => XmlnsYNamespace + _labelName;
        public XName GroupNode => XmlnsYNamespace + _groupNode;
        public XName GenericNode => XmlnsYNamespace + _genericNode;
        public XName EdgeName => XmlnsNamespace + _edgeName;
        public XName EdgeLabelName => XmlnsYNamespace + _edgeLabelName;
        public XName Data => XmlnsNamespace + _data;
        public XName Geometry => XmlnsYNamespace + _geometry;
    }
}

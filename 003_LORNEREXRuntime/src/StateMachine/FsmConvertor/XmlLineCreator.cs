/*
 * Builds one edge element for the graph format, running from one node id to another. The edge
 * holds a data element with a PolyLineEdge. That element sets the path end offsets from the
 * transition metadata, a black solid line, a standard arrow at the target end only, and a centered
 * label with the transition text.
 */
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class XmlLineCreator
    {
        private readonly XmlNames _xmlNames;

        public XmlLineCreator(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
        }

        /// <summary>
        /// Node ids are written as given, with no check that such nodes exist. stateData only
        /// matters when metaData is null.
        /// </summary>
        public XElement CreateLine(string fromNodeId, string toNodeId, StateData stateData = null, TransitionMetaData metaData = null, string transitionInner = "")
        {
            var line = new XElement(_xmlNames.EdgeName,
                new XAttribute(_xmlNames.FromNodeName, fromNodeId),
                new XAttribute(_xmlNames.ToNodeName, toNodeId));

            // The data element is in the main graph namespace, while its PolyLineEdge child is in
            // the y namespace.
            var edge = new XElement(_xmlNames.XmlnsNamespace + "data",
                new XAttribute("key", "d10"));
            edge.Add(CreatePolyLineEdge(transitionInner, stateData, metaData));
            line.Add(edge);
            return line;
        }

        private XElement CreatePolyLineEdge(string transitionInner, StateData sourceStateData, TransitionMetaData metaData)
        {
            // With no metadata, a new TransitionMetaData is used. Its Source and Target are set to
            // zero here only when a source state is given; otherwise they keep what the
            // constructor gives them.
            if (metaData == null)
            {
                metaData = new TransitionMetaData();
                if (sourceStateData != null)
                {
                    metaData.Source = Vector2.zero;
                    metaData.Target = Vector2.zero;
                }
            }
            
            var root = new XElement(CreateYName("PolyLineEdge"));
            // Path offsets are truncated toward zero, so a Source of (12.8, -3.6) is written as sx
            // 12 and sy -3.
            root.Add(new XElement(CreateYName("Path"),
                new XAttribute("sx", (int) metaData.Source.x),
                new XAttribute("sy", (int) metaData.Source.y),
                new XAttribute("tx", (int) metaData.Target.x),
                new XAttribute("ty", (int) metaData.Target.y)));
            
            root.Add(new XElement(CreateYName("LineStyle"),
                new XAttribute("color", "#000000"),
                new XAttribute("type", "line"),//solid
                new XAttribute("width", "1.0")));
            
            // The arrow head is drawn only at the target end, showing the direction from source to
            // target.
            root.Add(new XElement(CreateYName("Arrows"),
                new XAttribute("source", "none"),
                new XAttribute("target", "standard")));
            
            root.Add(CreateEdgeLabel(transitionInner));
            
            return root;
        }

        private XElement CreateEdgeLabel(string transitionInner)
        {
            var label = new XElement(CreateYName("EdgeLabel"), transitionInner);
            
            label.SetAttributeValue("alignment", "center");
            label.SetAttributeValue("backgroundColor", "#F5F5F5");
            label.SetAttributeValue("configuration", "AutoFlippingLabel");
            label.SetAttributeValue("distance", "2.0");
            label.SetAttributeValue("fontFamily", "Dialog");
            label.SetAttributeValue("fontSize", "12");
            label.SetAttributeValue("fontStyle", "plain");
            label.SetAttributeValue("hasLineColor", "false");
            label.SetAttributeValue("horizontalTextPosition", "center");
            label.SetAttributeValue("iconTextGap", "4");
            label.SetAttributeValue("modelName", "centered");
            label.SetAttributeValue("modelPosition", "center");
            label.SetAttributeValue("preferredPlacement", "center_on_edge");
            label.SetAttributeValue("ratio", "5.0");
            label.SetAttributeValue("textColor", "#000000");
            label.SetAttributeValue("verticalTextPosition", "bottom");
            // A null or empty transition text still writes the label, but with visible false; any
            // other text gives true.
            label.SetAttributeValue("visible", string.IsNullOrEmpty(transitionInner) ? "false" : "true");
            label.SetAttributeValue(XNamespace.Xml + "space", "preserve");
            // Each label carries its own placement descriptor, centered on the edge with no angle.
            label.Add(CreateDescription());
            
            return label;
        }

        private XElement CreateDescription()
        {
            var desc = new XElement(CreateYName("PreferredPlacementDescriptor"));
            desc.SetAttributeValue("angle", "0.0");
            desc.SetAttributeValue("angleOffsetOnRightSide", "0");
            desc.SetAttributeValue("angleReference", "absolute");
            desc.SetAttributeValue("angleRotationOnRightSide", "co");
            desc.SetAttributeValue("distance", "-1.0");
            desc.SetAttributeValue("placement", "center");
            desc.SetAttributeValue("side", "on_edge");
            desc.SetAttributeValue("sideReference", "relative_to_edge_flow");
            return desc;
        }

        private XName CreateYName(string name) => _xmlNames.XmlnsYNamespace + name;
    }
}

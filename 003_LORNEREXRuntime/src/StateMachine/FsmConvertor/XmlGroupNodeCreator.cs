/*
 * Builds the XML for a group state, one that holds a nested state machine, in the y namespace
 * graph format. CreateGroupNode wraps a GroupNode in Realizers and ProxyAutoBoundsNode. It fills
 * the node with the state's converted metadata, fixed fill, border, shape, open-state and inset
 * settings, and two labels. The first label carries the state's label and the second its inner
 * commands as text. Label sizes come from the metadata size. XmlToHsmDataConvertor.GetLabels reads
 * these labels back by position, so the child order matters.
 */
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class XmlGroupNodeCreator
    {
        private readonly XmlNames _xmlNames;

        public XmlGroupNodeCreator(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
        }

        /// <summary>
        /// Needs stateData.MetaData set, as both labels read its Size. The returned element holds
        /// only the visual realizer, with no node id and no nested graph.
        /// </summary>
        public XElement CreateGroupNode(StateData stateData)
        {
            var nodeRealizers = new XElement(_xmlNames.GroupNode);
            var metaData = 
                HsmUtility.ConvertMetaDataToElement(stateData.MetaData, _xmlNames);
            nodeRealizers.Add(metaData);
            nodeRealizers.Add(new XElement(CreateYName("Fill"),
                new XAttribute("color", "#F5F5F5"),
                new XAttribute("transparent", "false")));
            nodeRealizers.Add(new XElement(CreateYName("BorderStyle"),
                new XAttribute("color", "#000000"),
                new XAttribute("type", "line"),
                new XAttribute("width", "1.0")));
            // The name label goes before the commands label because GetLabels reads the first
            // NodeLabel as the label and the second as the commands.
            nodeRealizers.Add(CreateGroupLabel(stateData));
            nodeRealizers.Add(CreateGroupCommandsLabel(stateData));
            nodeRealizers.Add(new XElement(CreateYName("Shape"),
                new XAttribute("type", "roundrectangle")));
            nodeRealizers.Add(new XElement(CreateYName("State"),
                new XAttribute("closed", "false"),
                new XAttribute("closedHeight", "50.0"),
                new XAttribute("closedWidth", "50.0"),
                new XAttribute("innerGraphDisplayEnabled", "false")));
            nodeRealizers.Add(new XElement(CreateYName("NodeBounds"),
                new XAttribute("considerNodeLabelSize", "true")));
            // Insets are written twice, once as whole numbers and once as floats, with 15 on every
            // side.
            nodeRealizers.Add(new XElement(CreateYName("Insets"),
                new XAttribute("bottom", "15"),
                new XAttribute("bottomF", "15.0"),
                new XAttribute("left", "15"),
                new XAttribute("leftF", "15.0"),
                new XAttribute("right", "15"),
                new XAttribute("rightF", "15.0"),
                new XAttribute("top", "15"),
                new XAttribute("topF", "15.0")));
            nodeRealizers.Add(new XElement(CreateYName("BorderInsets"),
                new XAttribute("bottom", "0"),
                new XAttribute("bottomF", "0.0"),
                new XAttribute("left", "0"),
                new XAttribute("leftF", "0.0"),
                new XAttribute("right", "0"),
                new XAttribute("rightF", "0.0"),
                new XAttribute("top", "0"),
                new XAttribute("topF", "0.0")));
            
            return new XElement(_xmlNames.XmlnsYNamespace + "ProxyAutoBoundsNode",
                new XElement(_xmlNames.XmlnsYNamespace + "Realizers",
                    new XAttribute("active", "0"),
                    nodeRealizers
                )
            );
        }

        private XName CreateYName(string name) => _xmlNames.XmlnsYNamespace + name;

        private string GetCommands(ParseHelper.InnerCommands innerCommands)
        {
            return HsmUtility.ConvertInnerCommandToString(innerCommands);
        }

        /// <summary>
        /// Header label with the state name, bold 15-point text on a light background, as wide as
        /// the node.
        /// </summary>
        private XElement CreateGroupLabel(StateData stateData)
        {
            var label = new XElement(CreateYName("NodeLabel"), stateData.Label);
            
            label.SetAttributeValue("alignment", "center");
            label.SetAttributeValue("autoSizePolicy", "node_width");
            label.SetAttributeValue("backgroundColor", "#EBEBEB");
            label.SetAttributeValue("borderDistance", "0.0");
            label.SetAttributeValue("fontFamily", "Dialog");
            label.SetAttributeValue("fontSize", "15");
            label.SetAttributeValue("fontStyle", "bold");
            label.SetAttributeValue("hasLineColor", "false");
            label.SetAttributeValue("height", "22");
            label.SetAttributeValue("horizontalTextPosition", "center");
            label.SetAttributeValue("iconTextGap", "4");
            label.SetAttributeValue("modelName", "internal");
            label.SetAttributeValue("modelPosition", "t");
            label.SetAttributeValue("textColor", "#000000");
            label.SetAttributeValue("modelPosition", "t");
            label.SetAttributeValue("verticalTextPosition", "bottom");
            label.SetAttributeValue("visible", "true");
            // The width is the metadata width truncated toward zero, so a Size.x of 180.9 gives
            // 180.
            label.SetAttributeValue("width", (int)stateData.MetaData.Size.x);
            label.SetAttributeValue("x", 0.0f);
            // xml:space preserve keeps the spaces and line breaks of the label text when the XML
            // is read back.
            label.SetAttributeValue(XNamespace.Xml + "space", "preserve");
            label.SetAttributeValue("y", 0.0f);
            
            return label;
        }
        
        /// <summary>
        /// Commands label that fills the node, left aligned, holding the inner commands as text
        /// from HsmUtility.
        /// </summary>
        private XElement CreateGroupCommandsLabel(StateData stateData)
        {
            var commands = GetCommands(stateData.InnerCommands);
            var label = new XElement(CreateYName("NodeLabel"), commands);
            
            label.SetAttributeValue("alignment", "left");
            label.SetAttributeValue("autoSizePolicy", "node_size");
            label.SetAttributeValue("fontFamily", "Dialog");
            label.SetAttributeValue("fontSize", "12");
            label.SetAttributeValue("fontStyle", "plain");
            label.SetAttributeValue("hasBackgroundColor", "false");
            label.SetAttributeValue("hasLineColor", "false");
            // Height and width are the metadata size truncated, so a size of (180.9, 64.2) gives
            // width 180 and height 64.
            label.SetAttributeValue("height", (int)stateData.MetaData.Size.y);
            label.SetAttributeValue("horizontalTextPosition", "center");
            label.SetAttributeValue("iconTextGap", "4");
            label.SetAttributeValue("modelName", "custom");
            label.SetAttributeValue("textColor", "#000000");
            label.SetAttributeValue("verticalTextPosition", "bottom");
            label.SetAttributeValue("visible", "true");
            label.SetAttributeValue("width", (int)stateData.MetaData.Size.x);
            label.SetAttributeValue("x", 0.0f);
            label.SetAttributeValue(XNamespace.Xml + "space", "preserve");
            label.SetAttributeValue("y", 0.0f);
            
            return label;
        }
    }
}

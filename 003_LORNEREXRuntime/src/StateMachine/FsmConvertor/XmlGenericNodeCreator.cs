/*
 * Builds the graphics elements for non-group state nodes and for the synthetic entry node. Both
 * kinds use HsmUtility to turn StateMetaData into a geometry element, then add fill and border
 * styling. A generic node also carries two labels. One is a bold, centred name label sized to the
 * node width. The other is a left-aligned commands label whose text comes from the state's inner
 * commands and whose size follows the node. Element names in the y namespace are built from the
 * shared XmlNames.
 */
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class XmlGenericNodeCreator
    {
        private readonly XmlNames _xmlNames;

        public XmlGenericNodeCreator(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
        }

        /// <summary>
        /// The children are added in this order: geometry, fill, border, name label, then commands
        /// label.
        /// </summary>
        public XElement CreateGenericNode(StateData stateData)
        {
            var genericNode = new XElement(_xmlNames.GenericNode);
            XElement geometry = HsmUtility.ConvertMetaDataToElement(stateData.MetaData, _xmlNames);
            genericNode.Add(geometry);
            genericNode.Add(new XElement(CreateYName("Fill"),
                new XAttribute("color", "#E8EEF7"),
                new XAttribute("color2", "#B7C9E3"),
                new XAttribute("transparent", "false")));
            
            genericNode.Add(new XElement(CreateYName("BorderStyle"),
                new XAttribute("color", "#000000"),
                new XAttribute("type", "line"),
                new XAttribute("width", "1.0")));
            
            genericNode.Add(CreateNameLabel(stateData.Label, stateData.MetaData.Size));
            genericNode.Add(CreateCommandsLabel(GetCommands(stateData.InnerCommands), stateData.MetaData.Size));
            
            return genericNode;
        }

        /// <summary>
        /// Marked by the EnterPointKey attribute, this node uses a dark fill and an empty label,
        /// and it is sized and placed by CreateMetaDataByEntryNode.
        /// </summary>
        public XElement CreateEntryNode(StateMetaData entryMetaData)
        {
            XElement entryPoint = new XElement(_xmlNames.GenericNode,
                new XAttribute(_xmlNames.EnterPointKey, _xmlNames.EntryPointValue)
            );
            StateMetaData metaData = CreateMetaDataByEntryNode(entryMetaData);
            entryPoint.Add(HsmUtility.ConvertMetaDataToElement(metaData, _xmlNames));
            entryPoint.Add(new XElement(CreateYName("Fill"),
                new XAttribute("color", "#333333"),
                new XAttribute("color2", "#000000"),
                new XAttribute("transparent", "false")));
            
            entryPoint.Add(new XElement(CreateYName("BorderStyle"),
                new XAttribute("color", "#000000"),
                new XAttribute("type", "line"),
                new XAttribute("width", "1.0")));
            
            entryPoint.Add(new XElement(_xmlNames.LabelName));
            return entryPoint;
        }

        /// <summary>
        /// Places a 10 by 10 node to the left of the enter state: x moves back by half the width
        /// plus 50, and y moves down by the height. For an enter state at (200, 100), the entry
        /// node is at (145, 110).
        /// </summary>
        private static StateMetaData CreateMetaDataByEntryNode(StateMetaData entryMetaData)
        {
            StateMetaData metaData = StateMetaData.Default;
            metaData.Size = new UnityEngine.Vector2(10, 10);
            metaData.Position = new UnityEngine.Vector2(entryMetaData.Position.x - metaData.Size.x/2 - 50, entryMetaData.Position.y + metaData.Size.y);

            return metaData;
        }

        private string GetCommands(ParseHelper.InnerCommands innerCommands)
        {
            return HsmUtility.ConvertInnerCommandToString(innerCommands);
        }



        private XName CreateYName(string name)
        {
            return _xmlNames.XmlnsYNamespace + name;
        }
        
        /// <summary>
        /// The width is the node width truncated to an int, so 120.7 gives 120. With x and y at
        /// zero and an internal model at position t, the label sits at the top of the node.
        /// </summary>
        private XElement CreateNameLabel(string labelText, UnityEngine.Vector2 metaDataSize)
        {
            var nameLabel = new XElement(CreateYName("NodeLabel"), labelText);
            nameLabel.SetAttributeValue("alignment", "center" );
            nameLabel.SetAttributeValue("autoSizePolicy", "node_width" );
            nameLabel.SetAttributeValue("backgroundColor", "#B7C9E3" );
            nameLabel.SetAttributeValue("configuration", "com.yworks.entityRelationship.label.name");
            nameLabel.SetAttributeValue("fontFamily",  "Dialog" );
            nameLabel.SetAttributeValue("fontSize", "15" );
            nameLabel.SetAttributeValue("fontStyle", "bold" );
            nameLabel.SetAttributeValue("hasLineColor", "false" );
            nameLabel.SetAttributeValue("height",  "22" );
            nameLabel.SetAttributeValue("horizontalTextPosition",  "center" );
            nameLabel.SetAttributeValue("iconTextGap",  "4" );
            nameLabel.SetAttributeValue("modelName", "internal" );
            nameLabel.SetAttributeValue("modelPosition", "t" );
            nameLabel.SetAttributeValue("modelPosition", "t" );
            nameLabel.SetAttributeValue("textColor", "#000000" );
            nameLabel.SetAttributeValue("verticalTextPosition", "bottom" );
            nameLabel.SetAttributeValue("visible", "true");
            nameLabel.SetAttributeValue("width", (int)metaDataSize.x );
            nameLabel.SetAttributeValue("x", 0f );
            nameLabel.SetAttributeValue(XNamespace.Xml + "space", "preserve" );
            nameLabel.SetAttributeValue("y", 0f );
            return nameLabel;
        }
        /// <summary>
        /// Built the same way as the name label, but with a custom model, a monospaced font and no
        /// background. Height and width are both truncated from the node size, so a size of (150.5,
        /// 80.9) gives 150 wide by 80 high.
        /// </summary>
        private XElement CreateCommandsLabel(string labelText, UnityEngine.Vector2 metaDataSize)
        {
            var nameLabel = new XElement(CreateYName("NodeLabel"), labelText);
            nameLabel.SetAttributeValue("alignment", "left" );
            nameLabel.SetAttributeValue("autoSizePolicy", "content" );
            nameLabel.SetAttributeValue("configuration", "com.yworks.entityRelationship.label.name");
            nameLabel.SetAttributeValue("fontFamily",  "Consolas" );
            nameLabel.SetAttributeValue("fontSize", "12" );
            nameLabel.SetAttributeValue("fontStyle", "plain" );
            nameLabel.SetAttributeValue("hasBackgroundColor", "false" );
            nameLabel.SetAttributeValue("hasLineColor", "false" );
            nameLabel.SetAttributeValue("height",  (int)metaDataSize.y );
            nameLabel.SetAttributeValue("horizontalTextPosition",  "center" );
            nameLabel.SetAttributeValue("iconTextGap",  "4" );
            nameLabel.SetAttributeValue("modelName", "custom" );
            nameLabel.SetAttributeValue("textColor", "#000000" );
            nameLabel.SetAttributeValue("verticalTextPosition", "bottom" );
            nameLabel.SetAttributeValue("visible", "true");
            nameLabel.SetAttributeValue("width", (int)metaDataSize.x );
            nameLabel.SetAttributeValue("x", 0f );
            nameLabel.SetAttributeValue(XNamespace.Xml + "space", "preserve" );
            nameLabel.SetAttributeValue("y", 0f );
            return nameLabel;
        }
    }
}
